/*
 * Tutorial sub-step that, on update, adds quantityToGive of productToGive to the player's
 * inventory through the session's player data adapter, then calls MarkAsComplete.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_GiveFreeResources : TutorialSubStepBase {

  public eProductType productToGive;
  public int quantityToGive;

  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    FVApplication.instance.m_session.m_myPlayerDataAdapter.AddInventoryItem (productToGive, quantityToGive, eProductType.NONE);
    MarkAsComplete ();
  }
}
