/*
 * Groups stored recordings into six slots, two per arm pose, each a RecordingWithBackup built from
 * one SetData.Sets entry. FromRecordings makes a fresh instance and routes each recording, oldest
 * first, to the slot matching its HandPosition and Position; any other combination is dropped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;

namespace WelmeVel.Core.Models
{
  public class BasicSets
  {
    public BasicSets()
    {
      NeutralArmPositionRecordings = new ReadOnlyCollection<RecordingWithBackup>(new List<RecordingWithBackup>
      {
        new RecordingWithBackup(SetData.Sets.Set1),
        new RecordingWithBackup(SetData.Sets.Set2)
      });

      ArmBendPositionRecordings = new ReadOnlyCollection<RecordingWithBackup>(new List<RecordingWithBackup>
      {
        new RecordingWithBackup(SetData.Sets.Set3),
        new RecordingWithBackup(SetData.Sets.Set4)
      });

      ExtendedArmPositionRecordings = new ReadOnlyCollection<RecordingWithBackup>(new List<RecordingWithBackup>
      {
        new RecordingWithBackup(SetData.Sets.Set5),
        new RecordingWithBackup(SetData.Sets.Set6)
      });

      // AllRecordings runs neutral, arm bend, extended, so its indexes 0 to 5 line up with Set1 to
      // Set6 and with the Position values FromRecordings accepts.
      var allrecordings = NeutralArmPositionRecordings.Concat(ArmBendPositionRecordings)
        .Concat(ExtendedArmPositionRecordings);

      AllRecordings = new ReadOnlyCollection<RecordingWithBackup>(allrecordings.ToList());
    }

    /// <summary>
    /// The setters are public, but AllRecordings is built only in the constructor, so reassigning
    /// one of these lists later leaves AllRecordings unchanged.
    /// </summary>
    public ReadOnlyCollection<RecordingWithBackup> NeutralArmPositionRecordings { get; set; }
    public ReadOnlyCollection<RecordingWithBackup> ArmBendPositionRecordings { get; set; }
    public ReadOnlyCollection<RecordingWithBackup> ExtendedArmPositionRecordings { get; set; }
    public ReadOnlyCollection<RecordingWithBackup> AllRecordings { get; set; }

    public static BasicSets FromRecordings(IEnumerable<Recording> recordings)
    {
      // OrderBy is stable and ascending, so slots receive recordings from oldest StoredDate to
      // newest, and recordings with equal dates keep their input order.
      var orderedRecordings = recordings.OrderBy(x => x.StoredDate);

      var result = new BasicSets();

      foreach (var orderedRecording in orderedRecordings)
      {
        // Each pose accepts only its own two positions: a Neutral recording with Position 2
        // matches neither branch and is skipped, as is any HandPosition without a case.
        switch (orderedRecording.HandPosition)
        {
          case HandPosition.Neutral:
            if (orderedRecording.Position == 0)
            {
              result.NeutralArmPositionRecordings[0].AddRecording(orderedRecording);
            }
            else if (orderedRecording.Position == 1)
            {
              result.NeutralArmPositionRecordings[1].AddRecording(orderedRecording);
            }

            break;
          case HandPosition.Extended:
            if (orderedRecording.Position == 4)
            {
              result.ExtendedArmPositionRecordings[0].AddRecording(orderedRecording);
            }
            else if (orderedRecording.Position == 5)
            {
              result.ExtendedArmPositionRecordings[1].AddRecording(orderedRecording);
            }

            break;
          case HandPosition.ArmBended:
            if (orderedRecording.Position == 2)
            {
              result.ArmBendPositionRecordings[0].AddRecording(orderedRecording);
            }
            else if (orderedRecording.Position == 3)
            {
              result.ArmBendPositionRecordings[1].AddRecording(orderedRecording);
            }

            break;
        }
      }

      return result;
    }
  }
}
