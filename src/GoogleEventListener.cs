/*
 * Receives Google sign-in results by two routes and reduces both to one (id, email) callback
 * registered through RegisterForCallback. OnMessageReceived parses a comma-separated string.
 * SignIn and SilentLogin apply the configuration built in Start and send the plugin's task result
 * to OnAuthenticationFinished. In both routes the user ID is accepted only if it parses as a
 * number: the callback then gets the ID and email, otherwise it gets (null, null). Cancellations,
 * faults and the "ERROR" message reach no callback.
 */
using UnityEngine;
using System;
using Google;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

public class GoogleEventListener : MonoBehaviour
{
    /// <summary>
    /// Only one listener is kept: a later RegisterForCallback replaces it, and while it is null
    /// results are logged but not reported.
    /// </summary>
    private Action<string, string> onCompleteCallback=null;
    private GoogleSignInConfiguration configuration;

    private string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";
    public void RegisterForCallback(Action<string, string> onCompleteCallback)
    {
        this.onCompleteCallback = onCompleteCallback;
    }

    void Start()
    {
        Debug.Log(" google Sign in initialization!");

        // SignIn and SilentLogin copy this object into GoogleSignIn.Configuration, so Start must
        // have run before either is called.
        configuration = new GoogleSignInConfiguration
        {
            WebClientId = webClientId,
            RequestIdToken = true,
            RequestEmail = true

        };
    }
    public void OnMessageReceived(string message)
    {

        Debug.Log("Native message : " + message);
        if (message.Equals("ERROR"))
        {
        }
        else
        {
            // Expected field order is 0 user ID, 1 profile name, 2 given name, 3 email, 4 token; a
            // message with fewer than five fields makes the indexing below throw
            // IndexOutOfRangeException.
            string[] split = message.Split(new char[] {','});
            string id      = split[0];
            string name    = split[1];
            string email   = split[3];
            string tokenId = split[4];

            Debug.Log("User ID " + id);
            Debug.Log("Profile Name " + name);
            Debug.Log("Given Name " + split[2]);
            Debug.Log("Email " + email);
            // Only whether a token is present gets logged; the token itself is not passed to the
            // callback.
            Debug.Log("Access token received: " + !string.IsNullOrEmpty(tokenId));

			double result=0;
			// double.TryParse serves only as a numeric check; the callback receives the original
			// ID string, not the parsed value.
			if (double.TryParse(id, out result))
			{
				QDebug.Log ("GoogleEventListener:ID cast success", QDebug.QLogLevel.Production);
				if (onCompleteCallback != null)
				{
					onCompleteCallback(id, email);
				}
			}
			else
			{
				QDebug.Log ("GoogleEventListener:ID failed to cast. user id should be only int or long", QDebug.QLogLevel.Production);
				if (onCompleteCallback != null)
					onCompleteCallback(null, null);
			}
        }
    }

    internal void OnAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        // Runs on the synchronization context captured when SignIn or SilentLogin started the
        // task.
        if (task.IsFaulted)
        {
            using (IEnumerator<System.Exception> enumerator =
                   task.Exception.InnerExceptions.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    // Only the first inner exception is reported.
                    GoogleSignIn.SignInException error =
                            (GoogleSignIn.SignInException)enumerator.Current;
                    Debug.Log("Got Error: " + error.Status + " " + error.Message);
                }
                else
                {
                    Debug.Log("Got Unexpected Exception?!?" + task.Exception);
                }
            }
        }
        else if (task.IsCanceled)
        {
            // A cancelled sign-in is only logged; the registered callback is not invoked.
            Debug.Log("Canceled");
        }
        else
        {
            Debug.Log("Welcome: " + task.Result.Email + "\n ! " + task.Result.UserId + "\n ! " + task.Result.DisplayName + "!");

            // Same numeric-ID check as in OnMessageReceived, so both routes report results the
            // same way.
            string id      =  task.Result.UserId.ToString();
            string email   =  task.Result.Email.ToString();

			double result=0;
			if (double.TryParse(id, out result))
			{
				QDebug.Log ("GoogleEventListener:ID cast success", QDebug.QLogLevel.Production);
				if (onCompleteCallback != null)
				{
					onCompleteCallback(id, email);
				}
			}
			else
			{
				QDebug.Log ("GoogleEventListener:ID failed to cast. user id should be only int or long", QDebug.QLogLevel.Production);
				if (onCompleteCallback != null)
					onCompleteCallback(null, null);
			}
        }
    }

    public void OnSignInError()
    {
        Debug.Log("OnSignInError : ");
    }
    public void OnSignOut(string message)
    {
        Debug.Log("OnSignOut : " + message);
    }
    public void SignIn()
    {
        Debug.Log("Sign in");
        GoogleSignIn.Configuration                 = configuration;
        GoogleSignIn.Configuration.UseGameSignIn   = false;
        GoogleSignIn.Configuration.RequestIdToken  = true;
        GoogleSignIn.Configuration.RequestEmail    = true;
        Debug.Log("Calling SignIn");

        // FromCurrentSynchronizationContext captures the caller's context, so when SignIn is
        // called from Unity's main thread the continuation runs there too.
        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(
                               OnAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public void SilentLogin(bool onFailDoNormalLogin)
    {
        Debug.LogWarning("SilentLogin 1:" + onFailDoNormalLogin);
        GoogleSignIn.Configuration                 = configuration;
        GoogleSignIn.Configuration.UseGameSignIn   = false;
        GoogleSignIn.Configuration.RequestIdToken  = true;
        GoogleSignIn.Configuration.RequestEmail    = true;
        Debug.Log("Calling SignIn");

        // Attempts sign-in without user interaction; the result goes through the same
        // OnAuthenticationFinished path as SignIn.
        GoogleSignIn.DefaultInstance.SignInSilently().ContinueWith(
                               OnAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
    }
    void Callback(bool success)
    {
        if (success)
        {
            Debug.Log("(Lollygagger) Signed in!");

            // Retrieve the UserID of the authenticated user
            string userId         = Social.localUser.id;
            // Drops the first character before the numeric check, so "x123" becomes "123".
            string trimUserId     = userId.Substring(1, userId.Length - 1);

            Debug.Log(trimUserId + "trimUserId");

			double result=0;
			// On success only a log is written; the completion callback is called only on failure,
			// with (null, null).
			if (double.TryParse(trimUserId, out result))
			{
				QDebug.Log ("GoogleEventListener:ID cast success", QDebug.QLogLevel.Production);
            }
			else
			{
				QDebug.Log ("GoogleEventListener:ID failed to cast. user id should be only int or long", QDebug.QLogLevel.Production);
				if (onCompleteCallback != null)
					onCompleteCallback(null, null);
			}
        }
        else
        {
            Debug.Log("(Lollygagger) Sign-in failed...");
            Debug.Log("Sign in");
            Debug.Log("Sign-in failed");
        }
    }

    public void GoogleSignOut()
    {
        Debug.Log("Sign Out");
        GoogleSignIn.DefaultInstance.SignOut();
    }

    public void SignInCallback(bool success)
    {
        if (success)
        {
            Debug.Log("(Lollygagger) Signed in!");
        }
        else
        {
            Debug.Log("(Lollygagger) Sign-in failed...");
        }
    }
}
