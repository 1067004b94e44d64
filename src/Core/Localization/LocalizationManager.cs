/*
 * Singleton that resolves localization keys by passing each one to an AndroidLocalization created
 * on the first lookup.
 */
using System;
using ValroBex.Core.Localization.Android;

namespace ValroBex.Core.Localization
{
    public sealed class LocalizationManager : AutoMonoSingleton<LocalizationManager>, ILocalization
    {
        /// <summary>
        /// Lazy with only a factory is thread-safe, so concurrent first lookups share one instance.
        /// </summary>
        private Lazy<ILocalization> _lazyLocalizationImplementation =
            new Lazy<ILocalization>(() => { return (new AndroidLocalization()); });

        private ILocalization _localizationImplmentation => _lazyLocalizationImplementation.Value;

        public string GetLocalizationForKey(string localizationKey)
        {
            return _localizationImplmentation.GetLocalizationForKey(localizationKey);
        }
    }
}
