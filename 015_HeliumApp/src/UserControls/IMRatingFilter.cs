using System;

namespace Helium.App.UserControls
{
    /// <summary>
    /// The rating filter of the album, artist, tracks and similar pages: the stars of <see cref="IMRating"/>, whose
    /// <see cref="IMRating.Value"/> is the minimum rating (0 = no filter); each change raises
    /// <see cref="OnRatingChanged"/>.
    /// </summary>
    public class IMRatingFilter : IMRating
    {
        public event EventHandler OnRatingChanged;

        protected override void OnValueChanged()
        {
            OnRatingChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
