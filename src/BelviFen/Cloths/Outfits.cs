using System.Collections.Generic;
using ValroBex.Core;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.BelviFen.Cloths
{
    /// <summary>
    /// The outfits a character can wear. Every <see cref="OutfitComponent"/> below the character belongs to the outfit
    /// named like its game object; one outfit is worn at a time.
    /// </summary>
    public sealed class Outfits : BaseMonoBehaviour
    {
        public string DefaultOutfitName = "Default";

        private readonly Dictionary<string, Outfit> _outfits = new Dictionary<string, Outfit>();

        public Outfit CurrentOutfit { get; private set; }

        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            _outfits[DefaultOutfitName] = new Outfit { Name = DefaultOutfitName };
            foreach (var outfitComponent in GetComponentsInChildren<OutfitComponent>())
            {
                if (!_outfits.TryGetValue(outfitComponent.name, out var outfit))
                {
                    outfit = new Outfit { Name = outfitComponent.name };
                    _outfits.Add(outfit.Name, outfit);
                }

                outfit.OutfitComponents.Add(outfitComponent, null);
            }

            foreach (var outfit in _outfits.Values)
            {
                outfit.DisableOutfit();
            }

            ChangeOutfitToDefault();
        }

        public void ChangeOutfitToDefault()
        {
            ChangeOutfitTo(DefaultOutfitName);
        }

        public void ChangeOutfitTo(string outfitName)
        {
            if (outfitName == null || !_outfits.TryGetValue(outfitName, out var outfit))
            {
                DebugHelper.LogError($"There is no outfit named {outfitName}.", "Outfits");
                return;
            }

            CurrentOutfit?.DisableOutfit();
            CurrentOutfit = outfit;
            CurrentOutfit.EnableOutfit();
        }
    }
}
