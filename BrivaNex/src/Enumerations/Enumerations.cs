using System.ComponentModel;

namespace BrivaNex.Enumerations
{
	/// <summary>
	/// The available amputation levels - normally selected during first fitting
	/// </summary>
	public enum AmputationLevel
	{
		/// <summary>
		/// Below elbow amputation.
		/// </summary>
		[Description("Transradialer Armamputation")]
		Transradial	= 0,
		/// <summary>
		/// Above elbow amputation.
		/// </summary>
		[Description("Transhumeraler Armamputation")]
		Transhumeral = 1,
		/// <summary>
		/// No amputation level known.
		/// </summary>
		None = 2
	}

	/// <summary>
	/// amputation side
	/// </summary>
	public enum AmputationSide
	{
		/// <summary>
		/// Left amputation - prosthesis is right arm.
		/// </summary>
		Left		= 0,
		/// <summary>
		/// Right amputation - prosthesis is left arm
		/// </summary>
		Right	    = 1
	}

	/// <summary>
	/// The available movement classes
	/// </summary>
	public enum ClassId
	{
		/// <summary>
		/// Members after Unknown are numbered implicitly from 1 upward. Inserting or reordering a
		/// member renumbers every member after it.
		/// </summary>
		Unknown = 0,
		Relax	,
		OpenHand,
		TripodGrip	,
		CloseHand,
		ActiveIndex,
		PrecisionOpen,
		PrecisionClose,
		PalmDown,
		PalmUp,
		ElbowFlection,
		ElbowExtension,
		ElbowLockToggle
	}

	/// <summary>
	/// Type of the used classifier
	/// </summary>
	public enum ClassifierType
	{
		Undefined = 0,
		TestClassifier	,
		StoredClassifier
	}

	/// <summary>
	/// The elbow types
	/// </summary>
	public enum ElbowType
	{
		/// <summary>
		/// None is 0 and is the default value; NotDefined is a separate member with the value 3.
		/// </summary>
		None = 0,
		[Description("ErgoTec Arm Electric")]
		ErgoArmElectric,
		[Description("ErgoTec Arm DynamicArm")]
		DynamicArm,
		[Description("Not Defined")]
		NotDefined
	}

	/// <summary>
	/// The Ids refer to the layout described in the manual p. 188/189.
	/// And describes the ids of the items in a the internal system dump.
	/// </summary>
	public enum DumpItemId
	{
		/// <summary>
		/// TinyMav0 to TinyMav7 take ids 1 to 8, then ActClass is 9 and RemClasses is 13. Ids 14 to
		/// 18 have no member here.
		/// </summary>
		TinyMav0	= 1,
		TinyMav1,
		TinyMav2,
		TinyMav3,
		TinyMav4,
		TinyMav5,
		TinyMav6,
		TinyMav7,
		ActClass,
		ActProp	,
		PrepTime	,
		RecTime,
		RemClasses,
		/// <summary>
		/// Explicit values create gaps in the id sequence. The status bytes after 100 continue
		/// implicitly as 101, 102 and 103.
		/// </summary>
		ActiveInputs = 19,
		ChannelMask = 68,
		InternalStatusWarningByte1 = 100,
		InternalStatusWarningByte2,
		InternalStatusErrorByte1,
		InternalStatusErrorByte2
	}

	/// <summary>
	/// Returns the hand position, if the motor adjustment was a relative adjustment 
	/// </summary>
	public enum HandPosition
	{
		[Description("dummy enum value")]
		Dummy = -1,
		Neutral	= 0,
		Extended = 1,
		ArmBended = 2
	}

	/// <summary>
	/// The issuers available 
	/// </summary>
	public enum Issuer
	{
		Unkown	= 0,
		OT =1,
		User =2
	}

	/// <summary>
	/// log file type that can be created in the device directory
	/// </summary>
	public enum LogFileType
	{
		ErrorLog = 0,
		ActivityLog
	}

	/// <summary>
	/// The found motion id by the classifier and with the associated ClassId
	/// lower then threshold - no motion (but ClassId does not represent detected movement)
	/// bigger as threshold - found motion
	/// bigger as warning level - error that needs to be seen -attention 
	/// If the MotionID is MotionId.GloveMode - the ClassId represents the movement performed in glove mode
	/// and might also be unknown
	/// </summary>
	public enum MotionId
	{
		/// <summary>
		/// These values do not line up with ClassId: OpenHand is 3 here but 2 in ClassId, so
		/// convert between the two by name, not by number.
		/// </summary>
		NoMovement = 0,
		GloveMode =1,
		MbFutureMot1 = 2,
		OpenHand=3	,
		TripodGrip = 4,
		PowerGrip =5,
		ActiveIndex = 6,
		PrecisionOpen = 7,
		PrecisionClose = 8,
		MbFutureMot3	= 9,
		RotateLeft = 10,
		RotateRight = 11
	}

	/// <summary>
	/// pause state
	/// </summary>
	public enum PauseState
	{
		Continue = 0,
		Pause
	}

	/// <summary>
	/// prosthesis control modes
	/// </summary>
	public enum ProsthesisControlMode
	{
		DefaultMode =0,
		TranshumeralMode,
		TransradialMode
	}

	/// <summary>
	/// result of sending a command - only synchronous commands can return values different to success
	/// </summary>
	public enum SendCommandResultType
	{
		/// <summary>
		/// Zero is the default value of this enum, so a result that was never assigned reads as
		/// Undefined rather than Success.
		/// </summary>
		Undefined = 0,
		TimedOut,
		ResponseMismatch,
		Disconnected,
		ErrorReceived,
		Success
	}

	/// <summary>
	/// The terminal device types supported by the application
	/// </summary>
	public enum TerminalDeviceType
	{
		/// <summary>
		/// Myobock is 0, so an unset field of this type defaults to Myobock, not to NotDefined.
		/// </summary>
		Myobock = 0,
		Bebionic,
		OtherHand,
		NotDefined
	}

	/// <summary>
	/// partition sizes in bytes
	/// </summary>
	public enum TransparentMemoryPartitionSize
	{
		[Description("Size of memory partition defined for system information")]
		SystemInformation								    = sizeof(int)*                       20		,//   80 bytes
		[Description("Size of memory partition defined for prosthesis name memory")]
		ProsthesisName									    = sizeof(int)*10,					//   40 bytes
		[Description("Size of memory partition defined for recently used recordings Ids")]
		RecentlyUsedRecordingIds			    = sizeof(int)*16,					//   64 bytes
		[Description("Size of memory partition defined for contraction report buffer")]
		ContractionReportBuffer				    = sizeof(int)*10* 10,			//  400 bytes
		[Description("Size of memory partition defined for custom information")]
		CustomInformation								    = sizeof(int)*2,					//    8 bytes
		[Description("Size of memory partition defined for movement descriptions")]
		MovementDescriptions				    = sizeof(int)* 80*    4,			// 1280 bytes
		[Description("Size of memory partition defined for user memory")]
		UserMemory											    = sizeof(int)* 16,					//   64 bytes
		[Description("Size of memory partition defined for used recording ids for test classifier")]
		UsedRecordingIdsForTestClassifier = sizeof(int) * 16,					//   64 bytes
		[Description("Size of memory partition defined for signature")]
		Signature										    = sizeof(int) *  2,				//    8 bytes
		[Description("Size of unused memory partition")]
		UnusedPartition										    = sizeof(int) * 23				//   92 bytes
	}

	/// <summary>
	/// Defines the start addresses of the TransparentMemoryPartitionSize partition
	/// </summary>
	public enum TransparentMemoryStartAddress
	{
		[Description("Start address for system information memory")]
		SystemInformation									    = 0,
		/// <summary>
		/// Each start address below is the previous start plus the previous partition size, so
		/// resizing or reordering one partition moves every address after it.
		/// </summary>
		[Description("Start address for prostheis name memory")]
		ProthesisName									    = SystemInformation							+ (int)TransparentMemoryPartitionSize.SystemInformation,
		[Description("Start address for recently used recording Ids")]
		RecentlyUsedRecordingIds			    = ProthesisName										+ (int)TransparentMemoryPartitionSize.ProsthesisName,
		[Description("Start address for contraction report buffer")]
		ContractionReportBuffer				    = RecentlyUsedRecordingIds			    + (int)TransparentMemoryPartitionSize.RecentlyUsedRecordingIds,
		/// <summary>
		/// Worked example: 0 + 80 = 80 for the name, 80 + 40 = 120, 120 + 64 = 184 for the
		/// contraction buffer, and 184 + 400 = 584 here.
		/// </summary>
		[Description("Start address for custom information")]
		CustomInformation								    = ContractionReportBuffer				    + (int)TransparentMemoryPartitionSize.ContractionReportBuffer,
		[Description("Start address for movement descriptions")]
		MovementDescriptions				    = CustomInformation									+ (int)TransparentMemoryPartitionSize.CustomInformation,
		/// <summary>
		/// 584 + 8 = 592 for movement descriptions, then 592 + 1280 = 1872 for user memory.
		/// </summary>
		[Description("Start address for user memory")]
		UserMemory											    = MovementDescriptions				    + (int)TransparentMemoryPartitionSize.MovementDescriptions,
		/// <summary>
		/// 1872 + 64 = 1936, so this partition covers 1936 to 1999.
		/// </summary>
		[Description("Start address in memory for used recording Ids for test classifier")]
		UsedRecordingIdsForTestClassifier = UserMemory											    + (int)TransparentMemoryPartitionSize.UserMemory,
		/// <summary>
		/// This address is fixed rather than chained. With its 8-byte size, the signature spans
		/// 2039 to 2046.
		/// </summary>
		[Description("Start address in memory for signature")]
		Signature										    = 2039
	}
}
