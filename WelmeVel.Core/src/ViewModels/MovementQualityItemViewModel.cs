/*
 * Holds one movement pattern's quality score, together with hand type and amputation side flags,
 * and turns the score into a one-to-five star rating.
 */
using GalaSoft.MvvmLight;
using BrivaNex.Enumerations;

namespace WelmeVel.Core.ViewModels
{
    public class MovementQualityItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Lower bounds for each star count: a quality of 88 reaches 3 stars but not 4, and
        /// anything below 75 stays at 1 star.
        /// </summary>
        private const double MIN_LIMIT_STAR_TWO   = 75;
        private const double MIN_LIMIT_STAR_THREE = 85;
        private const double MIN_LIMIT_STAR_FOUR  = 90;
        private const double MIN_LIMIT_STAR_FIVE  = 95;

        private bool isBebionic;
        private bool isRightHandAmputation;
        private int starRating;
        private ClassId movementPatternId;
        private double movementQuality;

        public bool IsBebionic
        {
            set => Set(ref isBebionic, value);
            get => isBebionic;
        }

        public bool IsRightHandAmputation
        {
            set => Set(ref isRightHandAmputation, value);
            get => isRightHandAmputation;
        }

        public int StarRating
        {
            private set => Set(ref starRating, value);
            get => starRating;
        }

        public double MovementQuality
        {
            // The field is assigned without a change notification of its own; only the derived
            // StarRating raises one.
            set
            {
                movementQuality = value;
                StarRating = GetStarRatingFromMovementQuality(value);
            }
            get => movementQuality;
        }

        public ClassId MovementPatternId
        {
            set => Set(ref movementPatternId, value);
            get => movementPatternId;
        }

        /// <summary>
        /// The thresholds are checked in ascending order and the last one passed wins, so a
        /// negative or NaN quality keeps the starting value of 1.
        /// </summary>
        private int GetStarRatingFromMovementQuality(double quality)
        {
            var starRating = 1;
            if (quality >= MIN_LIMIT_STAR_TWO) starRating = 2;
            if (quality >= MIN_LIMIT_STAR_THREE) starRating = 3;
            if (quality >= MIN_LIMIT_STAR_FOUR) starRating = 4;
            if (quality >= MIN_LIMIT_STAR_FIVE) starRating = 5;
            return starRating;
        }
    }
}
