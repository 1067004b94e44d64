/*
 * Groups an outfit's parts under a name, each part with an optional material. EnableOutfit puts
 * each part's material on every renderer beneath that part, then activates the part. DisableOutfit
 * only deactivates the parts and leaves their materials as they were.
 */
using System.Collections.Generic;
using ValroBex.Core;
using ValroBex.Foundation;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ValroBex.BelviFen.Cloths
{
    public sealed class Outfit
    {
        public string Name;
        public Dictionary<OutfitComponent, Material> OutfitComponents = new Dictionary<OutfitComponent, Material>();

        public void EnableOutfit()
        {
            foreach (var outfit in OutfitComponents)
            {
                var component = outfit.Key;
                var renderers = component.GetComponentsInChildren<Renderer>();
                // A null material keeps the renderers' current materials, and the part is still
                // activated.
                if (outfit.Value != null)
                {
                    foreach (var renderer in renderers)
                    {
                        renderer.material = outfit.Value;
                    }   
                }
                component.gameObject.SetActive(true);
            }
        }

        public void DisableOutfit()
        {
            foreach (var outfit in OutfitComponents)
            {
                outfit.Key.gameObject.SetActive(false);
            }
        }
    }
}
