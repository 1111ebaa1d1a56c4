/*
 * Bundles a card view with three flags choosing the translation, scaling and fading effects; every
 * property stays settable after construction.
 */
using CaltaNia.Controls;

namespace CaltaNia.Interfaces
{
    public class AnimationArgs
    {
        public AnimationArgs(SfCardView cardView, bool allowTranslation, bool allowScaling, bool allowFading, bool hideOnDismissed = false)
        {
            SfCardView = cardView;
            AllowTranslation = allowTranslation;
            AllowScaling = allowScaling;
            AllowFading = allowFading;
            // HideOnDismissed is the only optional constructor argument and is false unless the
            // caller passes true.
            HideOnDismissed = hideOnDismissed;
        }

        public SfCardView SfCardView { get; set; }
        public bool AllowTranslation { get; set; }
        public bool AllowScaling { get; set; }
        public bool AllowFading { get; set; }
        public bool HideOnDismissed { get; set; }
    }
}
