/*
 * Shows a window where the player enters a license key, with buttons to open a purchase page,
 * cancel, or save. SubclassInit builds the controls once and wires their click handlers, and
 * SubclassPreShow adjusts them each time the window opens, based on the vendor code and on whether
 * the stored key already unlocks the base game. On save, the stored key is checked again, and the
 * typed key is tested only while trial mode is still in effect. A typed key that works is saved to
 * disk, and the result is reported in a popup.
 */
using System;
using System.Diagnostics;

public class LicenseKeysWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so every caller goes through this field.
    /// </summary>
    public static LicenseKeysWindow Instance = new LicenseKeysWindow();

    private ZenmevelTextbox licenseKeyTextbox = null;
    private ZenmevelButton buyLicenseButton = null;
    private ZenmevelButton cancelButton = null;

    /// <summary>
    /// Address opened by the buy button; SubclassPreShow may replace or clear it per vendor code,
    /// and an empty value hides that button.
    /// </summary>
    public string BuyLocation = "http://www.gamestudio.example/buy";
    /// <summary>
    /// Set to true by SubclassPreShow for one vendor code.
    /// </summary>
    public bool IsUpdateDisabled = false;

    private LicenseKeysWindow()
        : base()
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("LicenseKeysHeader");

        this.BeginRow();
        {
            this.AddLabel(260, 26, Language.Current.GetValue("LicenseKeyMain"));
            this.licenseKeyTextbox = this.AddTextbox(300, 26, "");
        }
        this.EndRow();
        this.AddLabel(20, 26, "");
        ZenmevelButton save;
        this.BeginRow();
        {
            // Opens BuyLocation through the shell, so the system's default handler receives the
            // address; the field is read at click time, so changes made in SubclassPreShow apply.
            this.buyLicenseButton = this.AddButton(150, 26, Language.Current.GetValue("BuyLicense"), delegate()
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(BuyLocation) { UseShellExecute = true });
            });
            this.cancelButton = this.AddButton(150, 26, Language.Current.GetValue("Cancel"), delegate()
            {
                // Only hides the window; the textbox contents and saved settings are left
                // untouched.
                this.ShouldBeDrawnNextGUIFrame = false;
            });

            save = this.AddButton(150, 26, Language.Current.GetValue("Save"), delegate()
            {
                string baseGameResultString = "";
                string failureString = "";

                // The stored key is checked first so IsTrialModeEffective reflects the saved
                // settings; if that key already unlocks the game, the typed text is ignored and
                // the window just closes.
                Game.Instance.CheckLicenseKey(Game.Instance.GameSettings.LicenseKey);
                if (Game.Instance.IsTrialModeEffective)
                {
                    //strip out all whitespace
                    String Key = this.licenseKeyTextbox.GetText().Replace(" ", "").Replace("\t","").Replace("\n","").Replace("\r","");
                    // Only spaces, tabs and line breaks are stripped, e.g. "AB CD\r\n" becomes
                    // "ABCD"; text that strips to nothing is never checked, no popup appears, and
                    // the window closes because failureString stays empty.
                    if (Key != "")
                    {
                        Game.Instance.CheckLicenseKey(Key);
                        // CheckLicenseKey updates the trial state as a side effect, so reading
                        // IsTrialModeEffective right after it tells whether the typed key was
                        // accepted; only then is the key written to settings and saved.
                        if (!Game.Instance.IsTrialModeEffective)
                        {
                            Game.Instance.GameSettings.LicenseKey = Key;
                            Game.Instance.GameSettings.SaveToDisk();
                            this.licenseKeyTextbox.SetText(Language.Current.GetValue("BaseGameUnlocked"));
                            baseGameResultString += Language.Current.GetValue("InvalidKeyBaseGameSuffix");
                        }
                        else
                        {
                            failureString += Language.Current.GetValue("InvalidKeyBaseGameSuffix");
                        }
                    }
                }

                // Both strings act as flags: each is non-empty only if its branch above ran, and
                // at most one of them is set per click.
                if (failureString != "" || baseGameResultString != "")
                {
                    string result = "";

                    if (baseGameResultString != "")
                    {
                        result += Language.Current.GetValue("LicenseKey_Succesful_Header") + "\n\n" + baseGameResultString + "\n\n" + Language.Current.GetValue("LicenseKey_Succesful_Suffix");
                    }

                    if (failureString != "")
                    {
                        // Blank lines separate the failure section when a success section comes
                        // before it.
                        if (result != "")
                            result += "\n\n\n\n";

                        result += Language.Current.GetValue("InvalidKeyT") +
                            " " +
                            Language.Current.GetValue("InvalidKeyMidfix") +
                            "\n\n" +
                            failureString +
                            "\n\n" +
                            Language.Current.GetValue("InvalidKey1") + "\n" + Language.Current.GetValue("InvalidKey2");

                    }


                    if (result != "")
                        Popup.Instance.Show("", result, false, OptOutType.None);

                }

                // A rejected key leaves the window open so the player can correct the text and
                // save again.
                if (failureString == "")
                {
                    this.ShouldBeDrawnNextGUIFrame = false;
                }
            });
        }
        this.EndRow();
        // SetFromControls sizes the window from the rows above, and the next two lines depend on
        // the resulting Bounds.width.
        this.SetFromControls();
        // Right-aligns Save and puts Cancel 10 px to its left; e.g. width 460 with 150-wide
        // buttons gives Save x = 310 and Cancel x = 150, while the buy button keeps its row
        // position.
        save.childBounds.x = this.Bounds.width - save.childBounds.width;
        this.cancelButton.childBounds.x = save.childBounds.x - 10 - this.cancelButton.childBounds.width;
    }

    protected override void SubclassPreShow()
    {
        // Vendor codes override the buy address: two clear it (one of them also sets
        // IsUpdateDisabled), one substitutes its own page, and any other code keeps the current
        // value.
        switch (Game.VendorCode)
        {
            case "IMPULSE":
                this.BuyLocation = "";
                this.IsUpdateDisabled = true;
                break;
            case "REALGAMES":
                this.BuyLocation = "";
                break;
            case "YAWMA":
                this.BuyLocation = "http://www.yawma.net/games/ai-war";
                break;
        }

        if (this.BuyLocation == "")
            this.buyLicenseButton.IsVisible = false;

            
        // Checks the stored key again so the textbox and cancel caption match the current unlock
        // state: when unlocked, the textbox shows a disabled confirmation text; in trial, it is
        // empty and editable and the cancel button reads as continue-trial.
        Game.Instance.CheckLicenseKey(Game.Instance.GameSettings.LicenseKey);
        if (!Game.Instance.IsTrialModeBaseGame)
        {
            this.licenseKeyTextbox.SetText(Language.Current.GetValue("BaseGameUnlocked"));
            this.licenseKeyTextbox.IsEnabled = false;
            this.cancelButton.SetText(Language.Current.GetValue("Cancel"));
        }
        else
        {
            this.licenseKeyTextbox.SetText("");
            this.licenseKeyTextbox.IsEnabled = true;
            this.cancelButton.SetText(Language.Current.GetValue("ContinueTrial"));
        } 
    }

    protected override Boolean SubclassPreRender()
    {
        // Recentred on every frame before base rendering.
        this.CenterWindow();

        return base.SubclassPreRender();
    }
}
