using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The client's own server calls (ServiceCallManager, as GSGameLoading makes it) against the
    /// in-process server stand-in, stepping frames until each callback has fired.
    /// </summary>
    public class ServerCallTests : GameTest
    {
        readonly ServiceCallManager m_calls;

        public ServerCallTests()
        {
            m_calls = new GameObject("ServiceCallManager").AddComponent<ServiceCallManager>();
        }

        /// <summary>Makes one call and steps frames (at most 300) until its callback has fired; returns what it got (no error logged on the way).</summary>
        static object Await(Action<Action<object>> call)
        {
            bool fired = false;
            object result = null;
            call(r => { result = r; fired = true; });
            Assert.True(Player.RunUntil(() => fired, 300), "the callback did not fire");
            Assert.Empty(Player.Errors);
            return result;
        }

        /// <summary>The login screen's guest login (UiLoginUI.OnGuestLoginPressed): the device id goes in the second argument.</summary>
        LoginServiceCall.ResponseObject GuestLogin(string deviceID)
        {
            object response = Await(cb => m_calls.Login(string.Empty, deviceID, string.Empty, string.Empty, cb));
            Assert.IsType<LoginServiceCall.ResponseObject>(response);
            Assert.Same(response, m_calls.m_loginDetails);
            return (LoginServiceCall.ResponseObject)response;
        }

        [Fact]
        public void SecondJoinRequestWhilePendingIsRefusedForCooldown()
        {
            GuestLogin("owner_Guest");
            object created = Await(cb => m_calls.GroupsCreateGroup("Sunny Farmers", 1, cb));
            int groupId = ((GroupCreateService.GroupCreateResponse)created).GroupId;

            GuestLogin("asker_Guest");
            object first = Await(cb => m_calls.GroupsJoinGroup(groupId, cb));
            Assert.Equal(GroupJoinService.GroupJoinResponse.eStatus.SUCCESS, ((GroupJoinService.GroupJoinResponse)first).Status);

            object second = Await(cb => m_calls.GroupsJoinGroup(groupId, cb));

            Assert.Equal(GroupJoinService.GroupJoinResponse.eStatus.FAILED_COOLDOWN, ((GroupJoinService.GroupJoinResponse)second).Status);
        }
    }
}
