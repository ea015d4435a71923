/*
 * Binds a date/time brick. Date and Time forward to the module and raise change notices only when
 * the value really changes. Value merges the two parts into one DateTime and falls back to the
 * local clock's current date or time for any part that is missing. The brick's DateMode decides
 * which fields show, which placeholder text appears and what counts as a value. ResetCommand asks
 * for confirmation before clearing the module's date and time, while ResetUserInputWithoutDialog
 * clears them without asking.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using NodaTime;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Services.BrickModules.DateBrick;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

[Service(typeof(IIdentifiedBrickViewModel), "Date")]
public class DateBrickViewModel : AbstractBrickViewModel<DateBrickModule, DateBrick>
{
    private readonly IUserDialogs userDialogs;

    private readonly ILocalClock localClock;

    /// <summary>
    /// Written through IsUserSelecting and read only by ShowDataFields.
    /// </summary>
    private bool isUserSelecting;

    private AsyncCommand? resetCommand;

    public DateBrickViewModel(DateBrickModule brickModule, IUserDialogs userDialogs, ILocalClock localClock) : base(brickModule)
    {
        if (brickModule is null) throw new ArgumentNullException(nameof(brickModule));

        if (userDialogs is null) throw new ArgumentNullException(nameof(userDialogs));
        if (localClock is null) throw new ArgumentNullException(nameof(localClock));
        this.userDialogs = userDialogs;
        this.localClock = localClock;
    }

    public AsyncCommand ResetCommand => resetCommand ??= new AsyncCommand(ResetAsync);

    public DateTime Value
    {
        get
        {
            var (date, time) = localClock.LocalNow;
            // Each missing part is taken from the current clock reading. For example, with Date
            // set and Time null, Value is that date at the clock's current time of day.
            var dateValue = Date ?? date;
            var timeValue = Time ?? time;

            var localDateTime = dateValue.At(timeValue);
            // The result has DateTimeKind Unspecified, so it carries no zone or offset.
            return localDateTime.ToDateTimeUnspecified();
        }
        set
        {
            // Both parts are written through SetDateTime, but only Value is announced here.
            BrickModule.SetDateTime(LocalDateTime.FromDateTime(value));
            RaisePropertyChanged(nameof(Value));
        }
    }

    public LocalDate? Date
    {
        get => BrickModule.Date;
        set
        {
            // Equal values return early, so no redundant PropertyChanged fires.
            if (BrickModule.Date == value)
                return;

            BrickModule.Date = value;
            RaisePropertyChanged(nameof(Date));
        }
    }

    public LocalTime? Time
    {
        get => BrickModule.Time;
        set
        {
            if (BrickModule.Time == value)
                return;

            BrickModule.Time = value;
            RaisePropertyChanged(nameof(Time));
        }
    }

    [DependsOn(nameof(Time))]
    public bool HasTime => this.Time != null;

    [DependsOn(nameof(Date))]
    public bool HasDate => this.Date != null;

    [DependsOn(nameof(Time))]
    [DependsOn(nameof(Date))]
    public bool HasDateAndTime => this.HasDate && HasTime;

    /// <summary>
    /// An unknown mode falls back to requiring both date and time, the same as the DateTime case.
    /// </summary>
    [DependsOn(nameof(HasDate))]
    [DependsOn(nameof(HasTime))]
    [DependsOn(nameof(HasDateAndTime))]
    public bool HasValue => DateMode switch
    {
        DateBrick.ModeEnum.Date => HasDate,
        DateBrick.ModeEnum.Time => HasTime,
        DateBrick.ModeEnum.DateTime => HasDateAndTime,
        _ => HasDateAndTime
    };

    public DateBrick.ModeEnum DateMode => this.Brick.DateMode;

    public bool IsDateMode => DateMode == DateBrick.ModeEnum.Date;

    public bool IsTimeMode => DateMode == DateBrick.ModeEnum.Time;

    public bool IsDateTimeMode => DateMode == DateBrick.ModeEnum.DateTime;

    public bool ShowDateField => DateMode is DateBrick.ModeEnum.Date or DateBrick.ModeEnum.DateTime;

    public bool ShowTimeField => DateMode is DateBrick.ModeEnum.Time or DateBrick.ModeEnum.DateTime;

    public string VirginText => DateMode switch
    {
        DateBrick.ModeEnum.Date => AppResources.DateBrick_DateMode_InitText,
        DateBrick.ModeEnum.Time => AppResources.DateBrick_TimeMode_InitText,
        DateBrick.ModeEnum.DateTime => AppResources.DateBrick_DateTimeMode_InitText,
        _ => AppResources.DateBrick_DateTimeMode_InitText,
    };

    /// <summary>
    /// A mode whose required part is missing yields an empty string, for example DateTime mode with
    /// only Date set. Date mode ignores Time even when it is set.
    /// </summary>
    [DependsOn(nameof(HasDate))]
    [DependsOn(nameof(HasTime))]
    [DependsOn(nameof(HasDateAndTime))]
    public string FormattedValue => (DateMode, Date, Time) switch
    {
        (DateBrick.ModeEnum.Date, { } date, _) => AppResources.DateBrick_FormattedValue_Date.FormatWith(date),
        (DateBrick.ModeEnum.Time, _, { } time) => AppResources.DateBrick_FormattedValue_Time.FormatWith(time),
        (DateBrick.ModeEnum.DateTime, { } date, { } time) => AppResources.DateBrick_FormattedValue_DateTime.FormatWith(date, time),
        _ => string.Empty
    };

    /// <summary>
    /// The fields stay visible while the user is picking, even before any part is set.
    /// </summary>
    [DependsOn(nameof(HasDate))]
    [DependsOn(nameof(HasTime))]
    [DependsOn(nameof(IsUserSelecting))]
    public bool ShowDataFields => this.HasDate || this.HasTime || this.IsUserSelecting;

    public bool IsUserSelecting
    {
        get => isUserSelecting;
        set => this.SetProperty(ref isUserSelecting, value);
    }

    private async Task ResetAsync()
    {
        // Because of ConfigureAwait(false), ClearDateTime may run off the calling thread after the
        // dialog returns.
        if (await userDialogs.ConfirmAsync(Messages.ConfirmDateTimeBrickReset).ConfigureAwait(false))
        {
            BrickModule.ClearDateTime();
        }
    }

    public void ResetUserInputWithoutDialog()
    {
        BrickModule.ClearDateTime();
    }
}
