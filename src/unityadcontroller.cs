using UnityEngine;

/// <summary>
/// The Unity Ads component that FVApplication holds a reference to. The ads themselves are shown by
/// rewardedPanelController and admanager; nothing calls a member of this one.
/// </summary>
public class unityadcontroller : MonoBehaviour
{
}
