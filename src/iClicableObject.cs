/*
 * Interface for objects that respond to a press and to a completed click.
 */
using UnityEngine;

public interface iClicableObject
{
  void OnClicked();
  void OnPressed();
}
