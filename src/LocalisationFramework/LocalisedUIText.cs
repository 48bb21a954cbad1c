/*
 * Applies a LocalisedObject.UIText entry to the UI Text component on the same GameObject, which
 * RequireComponent guarantees exists. AssignLocalisationText sets the string, maximum auto-size
 * font size and colour, plus outline colour and distance when an Outline component is present.
 * AssignTextAlignMent maps the entry's integer alignment onto TextAnchor. Both read the
 * localisedObject field and write to localisedText, so those must be assigned before either runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LocalisationFramework
{
[RequireComponent(typeof(Text))]
public class LocalisedUIText : MonoBehaviour 
{
	/// <summary>
	/// Key and scene name are set in the Inspector; GetLocalisedState maps sceneName onto
	/// LocalisationManager.LocalisedState.
	/// </summary>
	public string localisedKey;
	public string sceneName;
	private Text localisedText;

    private float outlineDistanceXDir;
    private float outlineDistanceYDir;
    private int anchorAlignment;
    private Color32 tempColor;
    private string colorString;
    private string[] splitString;



    // check enum for different states and what they signify
    public enum LocalisedTextAlignment
    {
        None,
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleCenter,
        MiddleLeft,
        MiddleRight,
        UpperCenter,
        UpperLeft,
        UpperRight,
    }
	private LocalisedTextAlignment alignment;

	private Outline textOutline;
	private string outlinewidth;

	private LocalisedObject.UIText localisedObject;
	private string localisedScene ;
	private string oppositeText;

	private LocalisationManager.LocalisedState curState ;
	void Start () 
	{
		QDebug.LogError (false);
	}
	void GetLocalisedState()
	{
		switch (sceneName)
		{
		// Only "MainMenu" is recognised; any other name leaves curState unchanged.
		case "MainMenu":
			curState = LocalisationManager.LocalisedState.MainMenu;
			break;
		default :
			break;
		}
	}

	void AssignLocalisationText()
	{
		// Null or empty fields keep the values already on the component, so an entry may override
		// only some properties.
		if (localisedObject.TextName != null && !localisedObject.TextName.Equals (string.Empty))
		{
			localisedText.text = localisedObject.TextName;
		}

		// Sets resizeTextMaxSize, which caps best-fit sizing, rather than fontSize.
		if(localisedObject.FontSize != 0)
		{
			localisedText.resizeTextMaxSize = localisedObject.FontSize;
		}

		if (localisedObject.TextColor != null)
		{
            localisedText.color = AssignColor(localisedObject.TextColor);
		}
		textOutline = localisedText.GetComponent<Outline>();
		if (textOutline != null)
		{
			if (localisedObject.OutLineColor != null)
			{
                textOutline.effectColor = AssignColor(localisedObject.OutLineColor);
			}

			outlinewidth = localisedObject.OutLineWidth;
			if (outlinewidth != null && !outlinewidth.Equals (string.Empty))
			{
                // Expects "x,y": "1.5,-1" gives an effect distance of (1.5, -1). float.Parse uses
                // the current culture and throws on malformed text.
                splitString = outlinewidth.Split(","[0]);
				outlineDistanceXDir = float.Parse (splitString [0]);
				outlineDistanceYDir = float.Parse (splitString [1]);
				textOutline.effectDistance = new Vector2 (outlineDistanceXDir, outlineDistanceYDir);
			}
		}

	}
	void AssignTextAlignMent()
	{

        anchorAlignment = localisedObject.TextAlignment;
        // The integer is cast without a range check. 4 gives MiddleCenter, while 0 (None) and
        // values outside 1–9 hit the default branch and leave the alignment as it was.
        alignment = (LocalisedTextAlignment)anchorAlignment;
        switch (alignment)
        {
            case LocalisedTextAlignment.LowerLeft:
                localisedText.alignment = TextAnchor.LowerLeft;
                break;
            case LocalisedTextAlignment.LowerCenter:
                localisedText.alignment = TextAnchor.LowerCenter;
                break;
            case LocalisedTextAlignment.LowerRight:
                localisedText.alignment = TextAnchor.LowerRight;
                break;
            case LocalisedTextAlignment.MiddleCenter:
                localisedText.alignment = TextAnchor.MiddleCenter;
                break;
            case LocalisedTextAlignment.MiddleLeft:
                localisedText.alignment = TextAnchor.MiddleLeft;
                break;
            case LocalisedTextAlignment.MiddleRight:
                localisedText.alignment = TextAnchor.MiddleRight;
                break;
            case LocalisedTextAlignment.UpperCenter:
                localisedText.alignment = TextAnchor.UpperCenter;
                break;
            case LocalisedTextAlignment.UpperLeft:
                localisedText.alignment = TextAnchor.UpperLeft;
                break;
            case LocalisedTextAlignment.UpperRight:
                localisedText.alignment = TextAnchor.UpperRight;
                break;
            default:
                break;
        }
	}

	private const string E_LANGUAGE = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
   
    public Color32 AssignColor(string _clr)
    {
        colorString = _clr.Substring(0, _clr.Length);;

		// Expects four comma-separated bytes "r,g,b,a", such as "255,128,0,255". Fewer than four
		// parts throws IndexOutOfRangeException, and a value above 255 throws OverflowException.
		splitString = colorString.Split (","[0]);
		tempColor.r = byte.Parse (splitString [0]);
		tempColor.g = byte.Parse (splitString [1]);
		tempColor.b = byte.Parse (splitString [2]);
		tempColor.a = byte.Parse (splitString [3]);
        return tempColor;
    }

	private string Reverse( string s )
	{
		// Reverses UTF-16 code units, so surrogate pairs are split apart.
		char[] charArray = s.ToCharArray();
		System.Array.Reverse( charArray );
		return new string( charArray );
	}
}
}
