/*
 * Named integer sets that the app uses for choices: the site, the unit system, the map display
 * type, the environment, progress stages, main tabs, the buttons of each menu or form, overlay
 * kinds, login outcomes, export options, grain weight estimates and scouting severity. Most
 * members take implicit values counted up from the previous one.
 */
using Android.Gms.Maps;

namespace ZennoRio
{
    public enum Site
    {
        ZennoRio = 0,
        Portal = 1
    }

    public enum UnitType
    {
        Metric = 0,
        US = 1
    }

    /// <summary>
    /// Defaults to MapType.Normal
    /// </summary>
    public enum enumMapType
    {
        Standard = 0,
        Satellite = 1,
        Hybrid = 2,
    }

    /// <summary>
    /// Switch that defines environment specific settings
    /// </summary>
    public enum enumDebugFlag
    {
        /// <summary>
        /// No member has an explicit value, so Beta is 0 and default(enumDebugFlag) gives Beta.
        /// </summary>
        Beta,
        Dev,
        Prod,
        Local,
    }

    /// <summary>
    /// Various progress stages.
    /// Start, Busy, Complete and Failed
    /// </summary>
    public enum enumProgressStages
    {
        /// <summary>
        /// Only Start is set; Busy, Complete and Failed become 1, 2 and 3.
        /// </summary>
        Start = 0,
        Busy,
        Complete,
        Failed,
    }

    /// <summary>
    /// Main tabs for user to navigate around the app
    /// </summary>
    public enum enumMainTabs
    {
        Map = 0,
        Setup = 1,
        History = 2,
        Inbox = 3,
    }

    public enum enumMapButtons
    {
        Position = 0,
        Clear,
        Dashboard,
        Setup,
        View,
        View_FieldList,
        Start,
    }

    public enum enumInputDialogType
    {
        Add,
        Edit,
        Delete,
    }

    public enum enumOverlayType
    {
        Field,
        Track,
        MyPosition,
        VehiclePosition,
        CreateField,
        Scouting
    }

    public enum enumLoginTypes
    {
        AlreadyLoggedIn,
        LoggedInLocally,
        LoggedInServer,
        LoginFailed,
        RegisterFailed,
    }

    public enum enumCreateAccountButtons
    {
        UserType = 0,
        Country = 1,
    }

    public enum enumAddJobMenuButtons
    {
        ManualRecord,
        GpsRecord,
        ScoutingRecord,
        Cancel,
        /// <summary>
        /// GrainTrackingRecord comes after Cancel, so it gets 4 and the earlier values stay 0 to 3.
        /// </summary>
        GrainTrackingRecord
    }

    public enum enumManualJobButtons
    {
        Field = 0,
        Crop,
        Activity,
        Date,
        Area,
        Vehicle,
        Implement,
        Operator,
        Crop_Input,
        Comments,
        /// <summary>
        /// The values are implicit, so Job_Status is 10 and inserting a member above it would shift
        /// every later value by one.
        /// </summary>
        Job_Status,
    }

    public enum enumScoutingButtons
    {
        Field = 0,
        Category,
        Type,
        Severity,
        Comments,
        PhotoCamera,
        PhotoGallery,
        PhotoMenu
    }

    public enum enumGrainTrackingButtons
    {
        Field = 0,
        Crop,
        Building,
        Weight,
        EstimatedWeight,
        Operator,
        Vehicle,
        TicketNumber,
        PhotoCamera,
        PhotoGallery,
        PhotoMenu,
        /// <summary>
        /// UnitsOfMeasure is last, so it gets 11 and leaves the photo buttons at 8 to 10.
        /// </summary>
        UnitsOfMeasure
    }

    public enum enumViewBoundaryButtons
    {
        ViewFarm = 0,
        ViewField,
        ClearScreen,
        Cancel,
    }

    public enum enumScoutingImageMenuButtons
    {
        Camera = 0,
        Gallery,
        Cancel
    }

    public enum enumMessageButtons
    {
        Ok = 0,
        Cancel,
        Yes,
        No,
        Retry,
        /// <summary>
        /// None counts on from Retry, so it is 5 rather than 0.
        /// </summary>
        None
    }

    public enum enumExportType
    {
        Field = 0,
        Farm,
    }

    public enum enumExportFormat
    {
        KML = 0,
        ShapeFile,
    }

    public enum enumAddFieldMenuButtons
    {
        PinBoundary = 0,
        DriveBoundary,
        Cancel
    }

    public enum enumSelectEditMenuButtons
    {
        Select = 0,
        Edit,
        Cancel
    }

    public enum enumGrainTrackingWeightEstimate
    {
        /// <summary>
        /// The values are positions, not fractions: Three_Quarters is 1 and One_Quarter is 3, so a
        /// weight must be mapped from the member and not taken from its number.
        /// </summary>
        Full = 0,
        Three_Quarters,
        Half,
        One_Quarter
    }

    /// <summary>
    /// ScoutingInfo.severity: the severity list (ScoutingSeverityListView) gives 0, 1 and 2.
    /// </summary>
    public enum Severity
    {
        None = 0,
        Low = 1,
        High = 2,
        /// <summary>
        /// Medium is 3 while High is 2, so comparing the numbers does not rank severity.
        /// </summary>
        Medium = 3
    }
}
