/*
 * Empty MonoBehaviour base class that the popup components derive from; it adds no members.
 */
using UnityEngine;

public class UiPopupBase : MonoBehaviour {
}
