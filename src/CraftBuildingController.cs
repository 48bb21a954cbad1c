using UnityEngine;
using Model;
using Delegates;
using Q.Game.Services;
using Q.Game;
using Q.Utilities;

using DG.Tweening;

/// <summary>
/// Empty component; it holds no state or behaviour.
/// </summary>
public class CraftBuildingController : MonoBehaviour
{
}
