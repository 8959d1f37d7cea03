using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.Properties;
using Velbebex.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Velbebex.Automotive.OBD;

/// <summary>
/// Stores the OBDII command list and the pid library for the OBDII Custom Property Dialog used in the OBDII chart.
/// </summary>
public class CustomObdiiStoringClass
{
    /// <summary>
    /// Gets or sets the lock used to syncronize access to <see cref="ActiveCommandList" />.
    /// </summary>
    private readonly Lock activeCommandListLock = new();

    /// <summary>
    /// Gets or sets the lock used to syncronize access to <see cref="PidLibrary" />.
    /// </summary>
    private readonly Lock pidLibraryLock = new();

    /// <summary>
    /// Gets the command list.
    /// </summary>
    private volatile ObdiiCommandList activeCommandList = [];

    /// <summary>
    /// Gets the library of pids that the user has stored.
    /// The user can select a pid from here, so it will be placed in the command list.
    /// </summary>
    private ObdiiCommandList pidLibrary;

    /// <summary>
    /// Gets or sets the delegate for the CapturingListUpdated event.
    /// </summary>
    private Action? delegateForCapturingListUpdated;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomObdiiStoringClass"/> class.
    /// </summary>
    public CustomObdiiStoringClass()
    {
        // FillDefaultPidLibrary adds the rpm and speed commands to the active command list. It
        // must run before the copy below, so that the library starts with those two defaults
        // followed by the custom entries.
        this.FillDefaultPidLibrary();
        this.pidLibrary = this.activeCommandList.DeepCopy();
        this.pidLibrary.Add(new ObdiiCustom(14, Properties.Resources.GetLocalizedString22(), "Accelerator Pedal Angle", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(9, Properties.Resources.GetLocalizedString25(), "Front Air", "Hz"));
        this.pidLibrary.Add(new ObdiiCustom(30, Properties.Resources.GetLocalizedString29(), "Front Air", "Hz"));
        this.pidLibrary.Add(new ObdiiCustom(26, Properties.Resources.GetLocalizedString30(), "Battery Level", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(6, Properties.Resources.GetLocalizedString31(), "Rear Air", "Hz"));
        this.pidLibrary.Add(new ObdiiCustom(40, Properties.Resources.GetLocalizedString23(), "Accelerator Pedal Angle", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(27, Properties.Resources.GetLocalizedString24(), "APP 1", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(77, Properties.Resources.GetLocalizedString27(), "Accelerator Pedal Angle", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(65, Properties.Resources.GetLocalizedString26(), "Coolant Temp", "degF"));
        this.pidLibrary.Add(new ObdiiCustom(78, Properties.Resources.GetLocalizedString21(), "Battery Level", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(79, Properties.Resources.GetLocalizedString20(), "Front Air", "Hz"));
        this.pidLibrary.Add(new ObdiiCustom(48, Properties.Resources.GetLocalizedString19(), "Accelerator Pedal Angle", "Volts"));
        this.pidLibrary.Add(new ObdiiCustom(80, Properties.Resources.GetLocalizedString28(), "Fuel Level", "%"));
    }

    /// <summary>
    /// Occurs when the capturing list has been updated.
    /// </summary>
    public event Action? CapturingListUpdated
    {
        // This is a lock-free subscribe. If another thread swapped the delegate between the read
        // and the CompareExchange, the loop retries with the newer value, so no concurrent
        // subscription is lost.
        add
        {
            Action? toSubscribeEventHandler = this.delegateForCapturingListUpdated;
            while (true)
            {
                Action? commandListLastUpdated = toSubscribeEventHandler;
                // Delegates are immutable, so Combine builds a new invocation list and leaves the
                // one other threads may be invoking untouched.
                Action? toSubscribeEventHandlerTemporary = (Action?)Delegate.Combine(commandListLastUpdated, value);
                toSubscribeEventHandler = Interlocked.CompareExchange(ref this.delegateForCapturingListUpdated, toSubscribeEventHandlerTemporary, commandListLastUpdated);
                if (ReferenceEquals(toSubscribeEventHandler, commandListLastUpdated))
                {
                    break;
                }
            }
        }

        // This uses the same retry loop as add. If value is not subscribed, Remove returns the
        // current delegate unchanged and the exchange still succeeds.
        remove
        {
            Action? toUnsubscribeEventHandler = this.delegateForCapturingListUpdated;
            while (true)
            {
                Action? commandListLastUpdated = toUnsubscribeEventHandler;
                Action? toUnsubscribeEventHandlerTemporary = (Action?)Delegate.Remove(commandListLastUpdated, value);
                toUnsubscribeEventHandler = Interlocked.CompareExchange(ref this.delegateForCapturingListUpdated, toUnsubscribeEventHandlerTemporary, commandListLastUpdated);
                if (ReferenceEquals(toUnsubscribeEventHandler, commandListLastUpdated))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Loads the specified command list from xml.
    /// </summary>
    /// <param name="node">The xml node that includes the command list to load.</param>
    /// <param name="loadedXmlFileSource">The type of source file that this function is being loaded from.</param>
    public void LoadFromXml(XmlNode node, LoadedXmlFileSource loadedXmlFileSource)
    {
        XmlNode? dataCommandList = node.SelectSingleNode(@"./DataCommandList");
        // With no DataCommandList node, or a Gmse file as the source, neither list is touched and
        // no event is raised.
        if (dataCommandList == null || loadedXmlFileSource == LoadedXmlFileSource.GmseFile)
        {
            return;
        }

        lock (this.activeCommandListLock)
        {
            this.activeCommandList.LoadFromXml(dataCommandList, ObdiiPropertySet.Package);
        }

        // The delegate is read into a local so that a concurrent unsubscribe cannot turn it null
        // between the check and the call. It is invoked outside the lock.
        Action? capturingListUpdated = this.delegateForCapturingListUpdated;
        capturingListUpdated?.Invoke();

        // This appends the default rpm and speed commands to the active list again, so the copy
        // added to the library below includes them.
        this.FillDefaultPidLibrary();

        XmlNode? pidLibraryNode = node.SelectSingleNode(@"./PidLibrary");
        if (pidLibraryNode != null)
        {
            lock (this.pidLibraryLock)
            {
                this.pidLibrary.LoadFromXml(pidLibraryNode, ObdiiPropertySet.Package);
            }
        }

        // The library receives a copy of every command now in the active list. Commands held in
        // both lists are therefore kept once in each place, not shared.
        lock (this.pidLibraryLock)
        {
            this.pidLibrary.AddRange(this.activeCommandList.DeepCopy());
        }
    }

    /// <summary>
    /// Saves the command list to xml.
    /// </summary>
    /// <param name="writer">The object writes stream containing the command list in xml format.</param>
    /// <param name="isSavingToPdDataFile">The value is a value indicating whether the data being saved to a pd data file.</param>
    public void SaveAsXml(XmlWriter writer, bool isSavingToPdDataFile)
    {
        // Nothing is written for a pd data file, so such a file holds neither list.
        if (isSavingToPdDataFile)
        {
            return;
        }

        // The saved library leaves out non-custom pids and custom pids also present in the active
        // list. Loading adds the active list back into the library, so those entries would
        // otherwise appear twice.
        ObdiiCommandList libraryOnlyCustomPidList = this.pidLibrary.DeepCopy();
        libraryOnlyCustomPidList.RemoveAll(this.IsPidExcludedFromLibrarySave);
        libraryOnlyCustomPidList.SaveAsXml(writer, "PidLibrary", ObdiiPropertySet.Package);

        ObdiiCommandList customPidList = this.activeCommandList.DeepCopy();
        // Only custom pids are saved. The rpm and speed defaults are re-created by
        // FillDefaultPidLibrary on load.
        customPidList.RemoveAll(pid => pid is not ObdiiCustom);
        customPidList.SaveAsXml(writer, "DataCommandList", ObdiiPropertySet.Package);
    }

    /// <summary>
    /// Sets the visibility of all custom channels to true.
    /// </summary>
    public void ResetVisibility()
    {
        // Only ObdiiCustom entries change; the rpm and speed commands keep their visibility.
        foreach (var command in this.activeCommandList.Select(pid => pid as ObdiiCustom).WhereNotNull())
        {
            command.VisibleInTimeDomainGraph = true;
        }

        Action? delegateForLocal = this.delegateForCapturingListUpdated;
        delegateForLocal?.Invoke();
    }

    /// <summary>
    /// Gets a copy of the <see cref="ObdiiCommandList"/>.
    /// </summary>
    /// <returns>A copy of the <see cref="ObdiiCommandList"/>.</returns>
    public ObdiiCommandList GetActiveCommandList()
    {
        ObdiiCommandList returnList;
        lock (this.activeCommandListLock)
        {
            returnList = this.activeCommandList.DeepCopy();
        }

        return returnList;
    }

    /// <summary>
    /// Sets the <see cref="ActiveCommandList"/> to a different value.
    /// </summary>
    /// <param name="newCommandList">A reference to the object that is to become the new <see cref="ActiveCommandList"/> object.</param>
    /// <returns>True if the command list has been updated.</returns>
    public bool SetActiveCommandList(ObdiiCommandList newCommandList)
    {
        ObdiiCommandList newListDeepCopy = newCommandList.DeepCopy();

        // The lists are compared ignoring order by sorting on Pid. For equal Pids the sort keeps
        // list order, so duplicate Pids in a different order count as a change. Cast throws if any
        // entry is not an ObdiiBase<double>.
        if (newListDeepCopy.Cast<ObdiiBase<double>>().OrderBy(pid => pid.Pid).SequenceEqual(this.activeCommandList.Cast<ObdiiBase<double>>().OrderBy(pid => pid.Pid)))
        {
            // An unchanged list returns false and keeps its failed-response counts.
            return false;
        }

        // The counts start at zero only when a new list is actually installed.
        newListDeepCopy.SetFailedResponsesPropertyToZeroForAllCommandObjects();

        lock (this.activeCommandListLock)
        {
            // Readers copy the list under the same lock, so they see either the whole old list or
            // the whole new one.
            this.activeCommandList = newListDeepCopy;
        }

        return true;
    }

    /// <summary>
    /// Gets a copy of the <see cref="ObdiiCommandList"/> that contains all libraries that have ever existed.
    /// </summary>
    /// <returns>A copy of the <see cref="ObdiiCommandList"/> that contains all libraries that have ever existed.</returns>
    public ObdiiCommandList GetPidLibrary()
    {
        ObdiiCommandList returnList;
        lock (this.pidLibraryLock)
        {
            returnList = this.pidLibrary.DeepCopy();
        }

        return returnList;
    }

    /// <summary>
    /// Sets the value in <see cref="PidLibrary"/> to a new value.
    /// </summary>
    /// <param name="value">A reference to the object that is to become the new <see cref="PidLibrary"/> object.</param>
    public void SetPidLibrary(ObdiiCommandList value)
    {
        ObdiiCommandList valueDeepCopy = value.DeepCopy();
        lock (this.pidLibraryLock)
        {
            this.pidLibrary = valueDeepCopy;
        }
    }

    /// <summary>
    /// Sets all of the road speed objects in the command list to the given units.
    /// </summary>
    /// <param name="newRoadSpeedUnits">The new road speed units.</param>
    public void SetRoadSpeedUnitsForAllCommandObjects(global::BrivaVik.Units.UnitBase newRoadSpeedUnits)
    {
        lock (this.activeCommandListLock)
        {
            this.activeCommandList.SetRoadSpeedUnitsForAllCommandObjects(newRoadSpeedUnits);
        }
    }

    /// <summary>
    /// Sets all of the road speed objects in the pid library to the given units.
    /// </summary>
    /// <param name="unitBase">The new road speed units.</param>
    public void SetRoadSpeedUnitsForAllLibraryObjects(global::BrivaVik.Units.UnitBase unitBase)
    {
        lock (this.activeCommandListLock)
        {
            this.pidLibrary.SetRoadSpeedUnitsForAllCommandObjects(unitBase);
        }
    }

    /// <summary>
    /// Sets the visibility of the specified command in the command list.
    /// </summary>
    /// <param name="pid">The pid to update in the command list.</param>
    public void SetPidVisibility(ObdiiCustom pid)
    {
        lock (this.activeCommandListLock)
        {
            // An entry is matched by Equals, and the stored entry is replaced by the caller's own
            // instance. Nothing happens if there is no match or the match is not custom.
            var indexInCommandList = this.activeCommandList.FindIndex(a => a.Equals(pid));
            if (indexInCommandList >= 0 && this.activeCommandList[indexInCommandList] is ObdiiCustom)
            {
                this.activeCommandList[indexInCommandList] = pid;
            }
        }
    }

    /// <summary>
    /// Adds the default rpm and vehicle speed commands to the command list.
    /// </summary>
    private void FillDefaultPidLibrary()
    {
        // New instances are made on every call. Speed starts in kph until
        // SetRoadSpeedUnitsForAllCommandObjects is called.
        ObdiiRpm newRpmCommand = new();
        ObdiiVehicleSpeed newSpeedCommand = new(global::TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Kph);

        lock (this.activeCommandListLock)
        {
            this.activeCommandList.AddRange(
            [
                newRpmCommand,
                newSpeedCommand,
            ]);
        }
    }

    /// <summary>
    /// Determines whether a pid is left out when the pid library is saved.
    /// </summary>
    /// <param name="pid">The pid to check.</param>
    /// <returns>True if the pid is not a custom pid, or is a custom pid that is already in the command list.</returns>
    private bool IsPidExcludedFromLibrarySave(IObdiiPidLowerRequest pid)
    {
        if (pid is ObdiiCustom)
        {
            // A custom pid is saved in the library only if no active command equals it.
            return this.activeCommandList.Any(command => command.Equals(pid));
        }

        return true;
    }
}
