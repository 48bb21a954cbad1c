/*
 * Empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using Model;
using Delegates;
using Q.Game;


public class CraftBuildingController : MonoBehaviour
{
}
