/*
 * Runs the dedicated server's main status window and its listing on a remote master server. The
 * window shows the world, the connected players and a short report on advertising. While the
 * advertise toggle is on, DoUpdateLogic posts an advertisement when it is due and schedules the
 * next one five minutes ahead. It also asks the master server, at most every two minutes, whether
 * this server's entry appears. Timestamps whose Ticks are 0 mean the event has not happened yet,
 * and SubclassPreRender rebuilds the report from these fields on every render.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ServerMainDisplay : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so this instance is the only server display.
    /// </summary>
    public static ServerMainDisplay Instance = new ServerMainDisplay();

    private ZenmevelLabel worldName;

    private ZenmevelLabel numberOfPlayersConnectedLabel;
    /// <summary>
    /// Starts true so the first render fills the list. NotifyThatPlayerListHasChanged sets it
    /// again.
    /// </summary>
    private bool playerListHasChangedSinceLastDraw = true;
    private int numberOfConnectedPlayers = 0;
    private ZenmevelButtonTextlineSet connectedPlayersTextlineSet;

    private ZenmevelToggle advertiseServerToggle;
    private ZenmevelTextbox serverNameTextbox, maxConnectedPlayersTextbox;
    private ZenmevelDoubleBufferedLabel advertisementStatusLabel;
    /// <summary>
    /// DateTime(0) has Ticks 0, which the status report reads as never advertised or never checked.
    /// </summary>
    private DateTime timeOfNextAdvertisement = new DateTime(0),
        timeOfLastAdvertisement = new DateTime(0),
        timeOfLastCheckToSeeIfAdvertised = new DateTime(0);
    /// <summary>
    /// True from the moment a visibility poll is sent until its callback finishes. The report shows
    /// a checking message meanwhile.
    /// </summary>
    private bool waitingOnResponseToCheckToSeeIfAdvertised = false;
    private bool didSeeMyselfAdvertisedLastTimeIChecked = false;

    private ServerMainDisplay()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
    }

    /// <summary>
    /// Only the player count is reset. The advertising timestamps and flags keep their values.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        numberOfConnectedPlayers = 0;    
    }

    protected override void SubclassInit()
    {
        AddLabel(250, 20, string.Format(Language.Current.GetValue("ServerGUI_Welcome"), Game.GameVersionString));

        // An empty label that only takes up layout space.
        AddLabel(10, 10, "");

        worldName = AddLabel(200, 20, "");
        AddLabel(10, 10, "");
        numberOfPlayersConnectedLabel = AddLabel(200, 20, "");
        connectedPlayersTextlineSet = AddButtonTextlineSet(300, 150, null, null);
        connectedPlayersTextlineSet.CenterTextHorizontally = false;

        AddLabel(20, 20, "");

        advertiseServerToggle = AddToggle(200, 20, Language.Current.GetValue("AdvertiseServerToggle"),
            delegate(bool NewValue)
            {
                // Turning the toggle on advertises at once, but only if the server is running.
                // Otherwise DoUpdateLogic posts when the scheduled time comes. Turning it off
                // sends a takedown.
                if ( NewValue )
                {
                    if (NetworkServerWrapper.Instance.IsServerRunning)
                        CheckForAdvertiseSelf(true);
                }
                else
                    StopAdvertisement();

                return true;
            });

        BeginRow();
        AddLabel(90, 20, Language.Current.GetValue("ServerName"));
        serverNameTextbox = AddTextbox(200, 26, "");
        serverNameTextbox.OnChangeDelegate = delegate(string OldValue, string NewValue)
        {
            // A name over 30 characters reverts to the previous text. Each accepted change is
            // saved to disk at once and moves the next advertisement to 5 seconds from now.
            // Continuous typing therefore keeps pushing the post back.
            if (NewValue.Length > 30)
                serverNameTextbox.SetText(OldValue);
            else
            {
                Game.Instance.GameSettings.LastServerName = NewValue;
                Game.Instance.GameSettings.SaveToDisk();

                timeOfNextAdvertisement = DateTime.Now.AddSeconds(5);
            }
        };
        EndRow();

        BeginRow();
        AddLabel(156, 20, Language.Current.GetValue("MaxConnectedPlayers"));
        maxConnectedPlayersTextbox = AddTextbox(50, 26, "");
        // The box accepts only integers from 1 to 200.
        maxConnectedPlayersTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        maxConnectedPlayersTextbox.MinimumValueDelegate = delegate(ZenmevelTextbox Box)
        {
            return 1;
        };
        maxConnectedPlayersTextbox.MaximumValueDelegate = delegate(ZenmevelTextbox Box)
        {
            return 200;
        };
        maxConnectedPlayersTextbox.OnChangeDelegate = delegate(string OldValue, string NewValue)
        {
            int OutInt = 0;
            // Text that does not parse, such as an empty box, reverts to the previous value
            // instead of being saved.
            if (!int.TryParse(NewValue, out OutInt))
                maxConnectedPlayersTextbox.SetText(OldValue);
            else
            {
                Game.Instance.GameSettings.LastMaxConnectedPlayers = OutInt;
                Game.Instance.GameSettings.SaveToDisk();

                timeOfNextAdvertisement = DateTime.Now.AddSeconds(5);
            }
        };
        AddLabel(200, 20, Language.Current.GetValue("MaxConnectedPlayers_Note"));
        EndRow();

        AddLabel(10, 10, "");
        // SubclassPreRender fills this on every render with up to three report lines.
        advertisementStatusLabel = AddDoubleBufferedLabel(600, 66);

        BeginRow();
        ZenmevelLabel LabelWithMouseover = AddLabel(156, 20, Language.Current.GetValue("grpNetworkHelp"));
        LabelWithMouseover.SetMouseoverDelegate(
            delegate()
            {
                // Hovering the help label adds the networking help and two link captions, joined
                // by newlines, as one tooltip line.
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(
                    Language.Current.GetValue("lblNetworkingDetailedHelp") + "\n"
                    + Language.Current.GetValue("lnkPortForward") + "\n"
                    + Language.Current.GetValue("lnkWhatIsMyIP"), TooltipLinePriorityType.Normal);
            });
        AddButton(100, 26, Language.Current.GetValue("MainMen_btnSetting"), delegate()
        {
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        EndRow();
        
        this.SetFromControls();
    }

    public override void PerformPreGUILogic()
    {
        // The window is shown only while the game runs as a multiplayer server and no
        // HUD-suppressing window is open. In every other case it is hidden.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
            || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override void SubclassPreShow()
    {
        base.SubclassPreShow();
        // The boxes are refilled from saved settings each time the window is shown.
        maxConnectedPlayersTextbox.SetText(Game.Instance.GameSettings.LastMaxConnectedPlayers.ToString());
        serverNameTextbox.SetText(Game.Instance.GameSettings.LastServerName);
        // A blank saved name falls back to the world's file name. That name is then copied into
        // the settings, which is the value advertisements send, but it is not saved to disk here.
        if (serverNameTextbox.GetText() == null || serverNameTextbox.GetText().Trim().Length <= 0)
            serverNameTextbox.SetText(World.Instance.WorldFilename);
        if (Game.Instance.GameSettings.LastServerName == null || Game.Instance.GameSettings.LastServerName.Trim().Length <= 0)
            Game.Instance.GameSettings.LastServerName = serverNameTextbox.GetText();
    }

    protected override bool SubclassPreRender()
    {
        worldName.SetText(World.Instance.WorldFilename);

        // The player list is rebuilt only after a change has been reported. The world name is set
        // again on every render.
        if (this.playerListHasChangedSinceLastDraw)
        {
            RefreshConnectedPlayersListAndCount();
            numberOfPlayersConnectedLabel.SetText(string.Format(
                Language.Current.GetValue("ServerMainDisplay_NumberOfPlayersConnected"),
                numberOfConnectedPlayers));
            this.playerListHasChangedSinceLastDraw = false;
        }

        // The report is cleared and rebuilt on every render from the timestamps and flags.
        advertisementStatusLabel.Buffer.Clear();
        if (timeOfLastAdvertisement.Ticks == 0)
            advertisementStatusLabel.Buffer.Add(Language.Current.GetValue("ServerMainDisplay_ThisServerHasNotBeenAdvertisedSinceBeingStarted"));
        else
        {
            // Minutes come from the floor of TotalMinutes and seconds from the Seconds component.
            // For 125 seconds this gives 2 and 5.
            TimeSpan TimeSinceLastAdvertisementSpan = DateTime.Now - timeOfLastAdvertisement;
            advertisementStatusLabel.Buffer.Add(string.Format(
                    Language.Current.GetValue("ServerMainDisplay_ThisServerLastAdvertisedMinutesAndSecondsAgo"),
                    Math.Floor(TimeSinceLastAdvertisementSpan.TotalMinutes).ToString("0"),
                    TimeSinceLastAdvertisementSpan.Seconds.ToString("0")));
            advertisementStatusLabel.Buffer.Add('\n');

            TimeSpan TimeNextAdvertisementSpan, TimeSinceLastCheckSpan;
            // If the toggle is off or no next time is set, the report says no readvertising is
            // planned.
            if (!advertiseServerToggle.GetIsOn()
                || timeOfNextAdvertisement.Ticks == 0)
                advertisementStatusLabel.Buffer.Add(Language.Current.GetValue("ServerMainDisplay_ThisServerIsSetToNotReadvertise"));
            else
            {
                TimeNextAdvertisementSpan = timeOfNextAdvertisement - DateTime.Now;
                advertisementStatusLabel.Buffer.Add(string.Format(
                    Language.Current.GetValue("ServerMainDisplay_ThisServerWillReadvertiseInMinutesAndSeconds"),
                    Math.Floor(TimeNextAdvertisementSpan.TotalMinutes).ToString("0"),
                    TimeNextAdvertisementSpan.Seconds.ToString("0")));
                advertisementStatusLabel.Buffer.Add('\n');

                if (timeOfLastCheckToSeeIfAdvertised.Ticks == 0)
                    advertisementStatusLabel.Buffer.Add(Language.Current.GetValue("ServerMainDisplay_ThisServerHasNotYetCheckedToSeeIfItIsAdvertised"));
                else
                {
                    if (waitingOnResponseToCheckToSeeIfAdvertised)
                    {
                        advertisementStatusLabel.Buffer.Add(Language.Current.GetValue("ServerMainDisplay_CheckingToSeeIfAdvertisementIsPosted"));
                    }
                    else
                    {
                        // The yes or no answer reports how long ago the last finished check ran.
                        TimeSinceLastCheckSpan = DateTime.Now - timeOfLastCheckToSeeIfAdvertised;
                        if (didSeeMyselfAdvertisedLastTimeIChecked)
                            advertisementStatusLabel.Buffer.Add(string.Format(
                                Language.Current.GetValue("ServerMainDisplay_LastCheckToSeeIfAdvertised_AnswerWasYes"),
                                Math.Floor(TimeSinceLastCheckSpan.TotalMinutes).ToString("0"), 
                                TimeSinceLastCheckSpan.Seconds.ToString("0")));
                        else
                            advertisementStatusLabel.Buffer.Add(string.Format(
                                Language.Current.GetValue("ServerMainDisplay_LastCheckToSeeIfAdvertised_AnswerWasNo"),
                                Math.Floor(TimeSinceLastCheckSpan.TotalMinutes).ToString("0"),
                                TimeSinceLastCheckSpan.Seconds.ToString("0")));
                    }
                }
            }
        }

        // The window is re-fitted and re-centred on every render, since the report's length
        // changes.
        this.SetFromControls();

        CenterWindow();

        return true;
    }

    private void RefreshConnectedPlayersListAndCount()
    {
        // Only accounts with IsConnected set are counted. The same loop fills the list with their
        // display names.
        numberOfConnectedPlayers = 0;
        connectedPlayersTextlineSet.ClearItems();

        PlayerAccount Target;
        for (int Index = 0; Index < World.Instance.AllPlayerAccounts.Count; Index++)
        {
            Target = World.Instance.AllPlayerAccounts[Index];
            if (!Target.IsConnected)
                continue;
            numberOfConnectedPlayers++;
            connectedPlayersTextlineSet.AddItem(new TextLine(
                Target.GetNameForShowingToOtherPlayers(), BitmapFontType.SommetBlackOutline, 13f, ColorMath.White));
        }
    }

    public void NotifyThatPlayerListHasChanged()
    {
        // Only sets the flag. The rebuild waits for the next SubclassPreRender.
        playerListHasChangedSinceLastDraw = true;

    }

    private void CheckForAdvertiseSelf(bool InvokeRegardlessOfTime)
    {
        // Unless the call is forced, nothing happens while the next advertisement time is still in
        // the future. With its Ticks at 0, the first call passes at once.
        if (!InvokeRegardlessOfTime
            && timeOfNextAdvertisement.CompareTo(DateTime.Now) > 0)
            return;//not time to readvertise yet

        // The next post is scheduled before this one is sent, so it comes five minutes later
        // whether or not this post reaches the master server.
        timeOfNextAdvertisement = DateTime.Now.AddMinutes(5);

        // Recounts connected players so the posted count is current even if the window has not
        // rendered since a change.
        RefreshConnectedPlayersListAndCount();

        int UnlockedSoFar = 0, TotalPossibleUnlocksInTheGame = 0;
        UnlockConditionTypeData ConditionType;
        // Counts every unlock condition from KillEnemy_GiantAmoeba_8 up to Length, except
        // ImpossibleToUnlock ones. Entries earlier in the enum are not counted.
        for ( UnlockConditionType ID = UnlockConditionType.KillEnemy_GiantAmoeba_8;
            ID < UnlockConditionType.Length;
            ID++ )
        {
            ConditionType = UnlockConditionTypeData.Lookup[(int)ID];
            if ( ConditionType.Type == UnlockConditionType.ImpossibleToUnlock )
                continue;//don't need to report on those!

            TotalPossibleUnlocksInTheGame++;
            if ( !ConditionType.GetHasBeenUnlockedInCurrentWorld() )
                continue;

            UnlockedSoFar++;
        }

        // These named string fields go to the master server. ServerName is the saved setting,
        // which the visibility poll later compares against.
        List<Pair<string, string>> Params = new List<Pair<string, string>>();

        Params.Add(Pair<string, string>.Create("CurrentConnectedPlayers", numberOfConnectedPlayers.ToString()));
        Params.Add(Pair<string, string>.Create("MaxConnectedPlayers", Game.Instance.GameSettings.LastMaxConnectedPlayers.ToString()));
        Params.Add(Pair<string, string>.Create("TotalPlayerAccounts", World.Instance.AllPlayerAccounts.Count.ToString()));
        Params.Add(Pair<string, string>.Create("NumberOfContinents", World.Instance.AllContinents.Count.ToString()));
        Params.Add(Pair<string, string>.Create("NumberOfUnlocksUnlocked", UnlockedSoFar.ToString()));
        Params.Add(Pair<string, string>.Create("TotalNumberOfUnlocks", TotalPossibleUnlocksInTheGame.ToString()));
        Params.Add(Pair<string, string>.Create("ServerName", Game.Instance.GameSettings.LastServerName));
        Params.Add(Pair<string, string>.Create("PortNumber", Game.Instance.GameSettings.NetworkPort.ToString()));
        // No callback is given, so the result of the post is not checked.
        ZenmevelWebServices.Instance.InvokeWebService("AVWWPostHostAdvertisement", Params, null);

        // The time is recorded when the request is sent, not when it succeeds.
        timeOfLastAdvertisement = DateTime.Now;

        // Each post is also logged with a timestamp to ServerPostingLog.txt in the local
        // application data folder.
        Configuration.AppendTextToFile(Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
            DateTime.Now + "\t sent post to master-server." + Environment.NewLine);
    }

    private void StopAdvertisement()
    {
        // Sends a takedown without changing any timestamp, so the last-advertised time stays in
        // the report.
        ZenmevelWebServices.Instance.InvokeWebService("AVWWStopHostAdvertisement", null, null);

        Configuration.AppendTextToFile(Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
            DateTime.Now + "\t sent post-takedown to master-server." + Environment.NewLine);
    }

    private void CheckForPollAdvertisementStatus()
    {
        // Polls at most once every two minutes. A start time with Ticks at 0 lets the first poll
        // through.
        if (timeOfLastCheckToSeeIfAdvertised.AddMinutes(2).CompareTo(DateTime.Now) > 0)
            return;//not time to do this yet; even if we're waiting on a response we shouldn't be continually pestering

        //if we're here then we need to check
        List<Pair<string, string>> Params = new List<Pair<string, string>>();

        const int START_PAGE = 0;
        // Requests the first page with no filtering by room or version, flagged as a server
        // looking for its own listing.
        Params.Add(Pair<string, string>.Create("StartingPage", START_PAGE.ToString()));
        Params.Add(Pair<string, string>.Create("ExcludeRecordsWithNoRoom", Configuration.WriteBool(false)));
        Params.Add(Pair<string, string>.Create("ExcludeRecordsWithDifferentVersion", Configuration.WriteBool(false)));
        Params.Add(Pair<string, string>.Create("IsFromServerCheckingForOwnPresence", Configuration.WriteBool(true)));

        // Both values are set before sending, so the two-minute limit also covers a poll whose
        // answer has not arrived yet.
        timeOfLastCheckToSeeIfAdvertised = DateTime.Now;
        waitingOnResponseToCheckToSeeIfAdvertised = true;

        ZenmevelWebServices.Instance.InvokeWebService("AVWWGetRecentHostAdvertisements", Params, delegate(string ResultData)
        {
            // The reply is read as lines of fields separated by '|'. A line counts as this server
            // only when it has more than 8 fields, field 0 equals SamePublicIPAsRequestor and
            // field 8 equals the saved server name. Example: with LastServerName MyServer, a
            // 9-field line that starts with SamePublicIPAsRequestor and ends with MyServer
            // matches.
            string[] SplitLines = ResultData.Split('\n');
            string[] SplitData;

            foreach (string Line in SplitLines)
            {
                string LineToUse = Line;
                SplitData = LineToUse.Split('|');
                if (SplitData.Length > 8)
                {
                    try
                    {
                        if (SplitData[0] != "SamePublicIPAsRequestor")
                            continue;

                        if (SplitData[8] != Game.Instance.GameSettings.LastServerName)
                            continue;

                        //if we're here then it's probably us
                        didSeeMyselfAdvertisedLastTimeIChecked = true;
                        waitingOnResponseToCheckToSeeIfAdvertised = false;

                        Configuration.AppendTextToFile(Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
                            DateTime.Now + "\t checked that posting was visible on master server: Yes." + Environment.NewLine);

                        // The first match ends the callback and skips the No result below.
                        return;
                    }
                    catch (Exception e)
                    {
                        ZenmevelDebugging.TellTheDeveloper("Was Unable to parse this line as a server ad due to error; line: " + Environment.NewLine + Line + Environment.NewLine + "error:" + e.Message);
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            }

            // Reached only when no line matched, including an empty reply.
            didSeeMyselfAdvertisedLastTimeIChecked = false;
            waitingOnResponseToCheckToSeeIfAdvertised = false;

            Configuration.AppendTextToFile(Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
                DateTime.Now + "\t checked that posting was visible on master server: No." + Environment.NewLine);
        });
    }

    public void DoUpdateLogic()
    {
        // Nothing runs before setup or while the advertise toggle is off.
        if ( !this.HasInitialized
            || advertiseServerToggle == null
            || !advertiseServerToggle.GetIsOn() )
            return;

        // Posts when due. Right after startup with the toggle on, the zero next time makes this
        // call post at once.
        CheckForAdvertiseSelf(false);

        // Polling waits until more than 5 seconds have passed since the last post, so a poll never
        // goes out in the same call as a post. With no post yet, the span is very large and the
        // poll may proceed.
        if ( (DateTime.Now - timeOfLastAdvertisement).TotalSeconds > 5 )
            CheckForPollAdvertisementStatus();
    }
}
