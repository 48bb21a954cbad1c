using Model;

/// <summary>
/// The rules that a running tutorial puts on the rest of the game. The session creates one and
/// hands it to the tutorial manager, the shop and the options menus; the tutorial sub steps switch
/// the rules on and off, and everything is cleared again when the tutorial of a level ends.
/// </summary>
public class TutorialProperties {

  private bool m_isTutorialEnabled = false;
  private bool m_isFreeSapphiresEnabled = false;
  private bool m_isFarmHarvestingDisabled = false;

  private bool m_isShopScreenFunctionalityLimited = false;
  private ePlacableUnitClassificationInStore m_shopScreenClassificationEnabled = ePlacableUnitClassificationInStore.NONE;
  private ePlacableUnitType m_shopScreenPlacableUnitTypeEnabled = ePlacableUnitType.NONE;

  public void EnableTutorial (bool enable)
  {
    m_isTutorialEnabled = enable;
  }

  public bool IsTutorialEnabled ()
  {
    return m_isTutorialEnabled;
  }

  /// <summary>
  /// While enabled, instant completions are paid by the tutorial instead of the player.
  /// </summary>
  public void EnableFreeSapphires (bool enable)
  {
    m_isFreeSapphiresEnabled = enable;
  }

  public bool IsFreeSapphiresEnabled ()
  {
    return m_isFreeSapphiresEnabled;
  }

  /// <summary>
  /// While disabled, the farm options menu hides the scythe even when crops are ready.
  /// </summary>
  public void SetFarmHarvestingDisable (bool disable)
  {
    m_isFarmHarvestingDisabled = disable;
  }

  public bool IsFarmHarvestingDisabled ()
  {
    return m_isFarmHarvestingDisabled;
  }

  /// <summary>
  /// While limited, the shop lets only the given tab be clicked and only the given unit type be
  /// bought. The classification and type are kept only while limited.
  /// </summary>
  public void SetShopScreenFunctionalityAsLimited (bool limit, ePlacableUnitClassificationInStore classification, ePlacableUnitType type)
  {
    m_isShopScreenFunctionalityLimited = limit;
    m_shopScreenClassificationEnabled = limit ? classification : ePlacableUnitClassificationInStore.NONE;
    m_shopScreenPlacableUnitTypeEnabled = limit ? type : ePlacableUnitType.NONE;
  }

  public bool IsShopScreenFunctionalityLimited ()
  {
    return m_isShopScreenFunctionalityLimited;
  }

  public ePlacableUnitClassificationInStore GetShopScreenClassificiationEnabled ()
  {
    return m_shopScreenClassificationEnabled;
  }

  public ePlacableUnitType GetShopScreenPlacableUnitTypeEnabled ()
  {
    return m_shopScreenPlacableUnitTypeEnabled;
  }

  /// <summary>
  /// Lifts every rule, as when no tutorial is running.
  /// </summary>
  public void Reset ()
  {
    m_isTutorialEnabled = false;
    m_isFreeSapphiresEnabled = false;
    m_isFarmHarvestingDisabled = false;
    SetShopScreenFunctionalityAsLimited (false, ePlacableUnitClassificationInStore.NONE, ePlacableUnitType.NONE);
  }
}
