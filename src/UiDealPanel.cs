/*
 * Holds the three deal post buttons of one board page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class UiDealPanel : MonoBehaviour {

    public List<UiDealPostButton> dealPosts;

    public void Init()
    {
        
    }
}
