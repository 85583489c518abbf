using System;
using BrivaNex.Enumerations;
using Vienna.Core.Services;
using WelmeVel.Core.Common;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.Extensions
{
    public static class MovementDescriptionExtension
    {
        /// <summary>
        /// The description stored on the prosthesis for a movement type (OpenHand, TripodGrip, ...),
        /// or the movement's translated name when none is stored.
        /// </summary>
        public static string GetMovementDescriptionOrDefault(Type movementType, IMyonicDeviceService deviceService, ITranslationService translationService)
        {
            var descriptions = deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CombinedPhantomMovementDescriptions.PhantomMovementDescriptions;
            if (descriptions.TryGetValue(movementType, out var item) && !string.IsNullOrEmpty(item.Description))
            {
                return item.Description;
            }

            // The movement types are named like their classes.
            var classId = (int)Enum.Parse(typeof(ClassId), movementType.Name);
            return translationService.Translate(new StringKeys().MotionClassIdToResourceStringDictionary[classId]);
        }
    }
}
