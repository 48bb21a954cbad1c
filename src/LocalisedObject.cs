/*
 * Shapes the localisation JSON for Newtonsoft deserialisation. MainMenu keeps each entry untyped;
 * UIText describes one entry's text, "r,g,b,a" colours, alignment code, "x,y" outline width and
 * font size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalisedObject
{
    public Dictionary<string, object> MainMenu;



    [Serializable]
    public class UIText
    {
        public string TextName { get; set; }
        public string TextColor { get; set; }
        public int TextAlignment { get; set; }
        public string OutLineWidth { get; set; }
        public string OutLineColor { get; set; }
        public int FontSize { get; set; }

        public UIText(string textName)
        {
            TextName = textName;
            TextColor = null;
            TextAlignment = 0;
            OutLineWidth = string.Empty;
            OutLineColor = null;
            FontSize = 0;
        }
    }
}
