using System;
using System.Collections.Generic;

using UnityEngine;

namespace ValroBex.Core.UI.Popups
{
    /// <summary>
    /// Maps the popup names the <see cref="PopupManager"/> is asked for to their prefabs.
    /// </summary>
    [Serializable]
    public class PopupMapper
    {
        #region Public Fields

        public Dictionary<string, GameObject> PopupDictionary = new Dictionary<string, GameObject>();

        #endregion
    }
}
