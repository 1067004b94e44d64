namespace ValroBex.Core.Localization
{
    /// <summary>
    /// Per the contract below, a miss yields an empty string rather than null.
    /// </summary>
    public interface ILocalization
    {
        /// <summary>
        /// Gets the localization for key.
        /// </summary>
        /// <returns>Localized Result or empty string.</returns>
        /// <param name="localizationKey">Localization key.</param>
        string GetLocalizationForKey(string localizationKey);
    }
}
