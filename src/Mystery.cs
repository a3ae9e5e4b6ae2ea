/*
 * Loads, per language, one gzip-compressed XML file of clue entries for each mystery type into the
 * static Lookup. It also tracks which clues the current world has found. Initialize must run
 * first: it may refresh a compressed file from a raw copy, then builds each Mystery, whose
 * constructor sets its unlock condition and reads its file. The static Calculate methods rebuild
 * shared working lists from Lookup. UnlockRandomClue draws from the available list and flags the
 * world for saving.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System;
using System.Collections.Generic;

public class Mystery
{
    public MysteryType MysteryType;
    public string MysteryTypeName;
    public string LanguageName = "";
    /// <summary>
    /// True once the file was read and parsed as XML, even if the root element then turned out to
    /// be missing.
    /// </summary>
    public bool WasFileOpened = false;
    public List<MysteryEntry> Entries = new List<MysteryEntry>();
    /// <summary>
    /// None means the mystery is always unlocked.
    /// </summary>
    public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;

    public Mystery(string LanguageName, MysteryType MysteryType)
    {
        this.LanguageName = LanguageName;
        this.MysteryType = MysteryType;
        // The display name comes from the current language under a key built from the type name.
        this.MysteryTypeName = Language.Current.GetValue("Mystery_Name_" + this.MysteryType);
        switch (this.MysteryType)
        {
            case MysteryType.AllMysteries:
                //unused
                break;
            case MysteryType.Glyphs:
                this.MustBeUnlockedBy = UnlockConditionType.KillEnemy_SkelebotGiant_5;
                break;
            case MysteryType.WindBasics:
                this.MustBeUnlockedBy = UnlockConditionType.KillEnemy_SeaWorm_4;
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper("Mystery type switch statement not set for " + this.MysteryType);
                break;
        }
        
        this.OpenMysteryFile();
    }

    private void OpenMysteryFile()
    {
        string fileName = Configuration.CurrentDirectory + "Language/" + LanguageName + "/" + MysteryType + ".xml";
        if (!File.Exists(fileName))
        {
            // On a missing, unreadable or rootless file the error is logged and Entries stays
            // empty.
            Configuration.WriteToErrorFile(MysteryErrorsFile, "Missing file", fileName);
            return;
        }
        
        XmlDocument doc = null;
        XmlElement rootNode = null;
        string textToRead = Compressor.ReadStringGZipFromFile(fileName);
        using (StringReader reader = new StringReader(textToRead))
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(reader);

                rootNode = doc.DocumentElement;
            }
            catch
            {
                Configuration.WriteToErrorFile(MysteryErrorsFile, "Error Opening file", fileName);
                return;
            }
        }
        this.WasFileOpened = true;
        if (rootNode == null)
        {
            Configuration.WriteToErrorFile(MysteryErrorsFile, "Missing root xml element in file", fileName);
            return;
        }
        // GetElementsByTagName matches ln elements at any depth, in document order, and that order
        // sets each entry's Index.
        foreach (XmlNode node in rootNode.GetElementsByTagName("ln"))
        {
            try
            {
                // The entry is added before its attributes are read. A node lacking name or batch
                // therefore still takes an index with partly set fields, and Count - 1 in the log
                // names that index.
                MysteryEntry entry = new MysteryEntry(this.MysteryType);
                entry.Index = this.Entries.Count;
                this.Entries.Add(entry);
                entry.Name = node.Attributes["name"].Value;
                entry.BatchNumber = Convert.ToInt32(node.Attributes["batch"].Value);
                entry.BaseDetails = node.InnerText;
            }
            catch (Exception e)
            {
                Configuration.WriteToErrorFile(MysteryErrorsFile, "Node add error", "Error adding #" + (this.Entries.Count - 1) + " (" + fileName + "): " + e);
            }
        }
    }
    /// <summary>
    /// Evaluated on every access against the world's unlocked conditions.
    /// </summary>
    public bool IsUnlockedCalculated
    {
        get
        {
            if (this.MustBeUnlockedBy == UnlockConditionType.None)
                return true;
            return World.Instance.GetIsConditionUnlocked(this.MustBeUnlockedBy);
        }
    }
    public static string MysteryErrorsFile = "";
    /// <summary>
    /// Indexed by MysteryType value; Initialize fills the slots from Glyphs up to the array length.
    /// </summary>
    public static Mystery[] Lookup = new Mystery[3];
    public static List<MysteryEntry> WorkingAvailableCluesToUnlock = new List<MysteryEntry>();
    public static List<MysteryEntry> WorkingUnlockedClues = new List<MysteryEntry>();

    public static void Initialize(string LanguageSet)
    {
        if (Mystery.MysteryErrorsFile == "")
            Mystery.MysteryErrorsFile = Configuration.GetLocalApplicationDataFolder() + "MysteryErrors.txt";
        for (MysteryType type = MysteryType.Glyphs; (int)type < Mystery.Lookup.Length; type++)
        {
            // The refresh posts a GUI message, so it is skipped when the game runs without UI.
            if (!Game.IsUILess)
                CompressRawMysteryFileIfExistsAndDevMode(LanguageSet, type.ToString());
            Mystery mystery = new Mystery(LanguageSet, type);
            Mystery.Lookup[(int)type] = mystery;
        }
    }

    private static void CompressRawMysteryFileIfExistsAndDevMode(string LanguageSet, string Filename)
    {
        // Returns at once in developer mode, so the copy below happens only outside it.
        if (Game.Instance.IsDeveloperMode)
            return; //just use the raw file
        string filePath = Configuration.CurrentBaseDirectory + "RawMysteries/" + Filename + ".xml";
        if (!File.Exists(filePath))
            return; //no point in compressing again
        
        string basePath = Configuration.CurrentDirectory + "Language/" + LanguageSet + "/" + Filename + ".xml";
        
        // The decompressed existing file is compared with the raw text and rewritten only when
        // they differ.
        string raw = File.ReadAllText(filePath);
        string existing = "";
        if (File.Exists(basePath))
            existing = Compressor.ReadStringGZipFromFile(basePath);

        if (raw == existing)
            return;
        //else
        
        if (File.Exists(basePath))
            File.Delete(basePath); //visual studio doesn't pick up raw files as being modified, stupid forced compie. So, we have to do this
        ZenmevelGUIManager.Instance.AddLocalMessage("Updated mystery file for " + Filename, ColorMath.White);
        Compressor.CompressStringGZipToFile(basePath, raw);
    }
    
    /// <summary>
    /// Without IgnoreBatches, the batch comes from the first unfound entry, and only a larger batch
    /// ends the scan; a later entry with a smaller batch is still added. Example: batches 1
    /// (found), 1, 1, 2 add the two unfound batch-1 entries and stop at batch 2. With
    /// IgnoreBatches, every unfound entry of each unlocked mystery is added.
    /// </summary>
    public static void CalculateWorkingAvailableCluesToUnlock(bool IgnoreBatches)
    {
        WorkingAvailableCluesToUnlock.Clear();
        Mystery mystery;
        MysteryEntry entry;
        int BatchBeingCalced = -1;
        for (int mysteryType = (int)MysteryType.Glyphs; mysteryType < Lookup.Length; mysteryType++)
        {
            // Relies on Initialize having filled every slot from Glyphs up.
            mystery = Lookup[mysteryType];
            if (!mystery.IsUnlockedCalculated)
                continue;

            // Batch tracking restarts for each mystery, so each one contributes its own earliest
            // batch.
            BatchBeingCalced = -1;
            for (int i = 0; i < mystery.Entries.Count; i++)
            {
                entry = mystery.Entries[i];
                if (entry.World_HasThisClueBeenFound)
                    continue;
                if (!IgnoreBatches)
                {
                    if (BatchBeingCalced < 0)
                        BatchBeingCalced = entry.BatchNumber;
                    else if (BatchBeingCalced < entry.BatchNumber)
                    {
                        break; //if there are others in that batch, no other mystery will have the right to jump ahead of them
                    }
                }
                WorkingAvailableCluesToUnlock.Add(entry);
            }
        }
    }
    /// <summary>
    /// Collects found entries of unlocked mysteries only; found clues of a still-locked mystery are
    /// left out.
    /// </summary>
    public static void CalculateWorkingUnlockedClues()
    {
        WorkingUnlockedClues.Clear();
        Mystery mystery;
        MysteryEntry entry;
        for (int mysteryType = (int)MysteryType.Glyphs; mysteryType < Lookup.Length; mysteryType++)
        {
            mystery = Lookup[mysteryType];
            if (!mystery.IsUnlockedCalculated)
                continue;

            for (int i = 0; i < mystery.Entries.Count; i++)
            {
                entry = mystery.Entries[i];
                if (entry.World_HasThisClueBeenFound)
                    WorkingUnlockedClues.Add(entry);
            }
        }
    }

    private void ClearWorldData()
    {
        for (int i = 0; i < this.Entries.Count; i++)
            this.Entries[i].ClearWorldData();
    }

    /// <summary>
    /// Null slots are skipped, so this can run before Initialize.
    /// </summary>
    public static void ClearAllWorldData()
    {
        Mystery mystery;
        for (int i = 0; i < Lookup.Length; i++)
        {
            mystery = Lookup[i];
            if (mystery != null)
                mystery.ClearWorldData();
        }
    }

    public static MysteryEntry UnlockRandomClue()
    {
        CalculateWorkingAvailableCluesToUnlock(false);
        if (WorkingAvailableCluesToUnlock.Count <= 0)
            return null;

        // Picks uniformly from the list just rebuilt.
        MysteryEntry entry = WorkingAvailableCluesToUnlock[Configuration.PermanentRandom.Next(0, WorkingAvailableCluesToUnlock.Count)];
        if (entry == null)
            return null;
        
        //else
        entry.World_HasThisClueBeenFound = true;

        World.Instance.MarkAsNeedingToBeSavedToDisk();
        return entry;
    }

    /// <summary>
    /// Unlike UnlockRandomClue, this does not flag the world for saving; an unknown type or index
    /// is ignored.
    /// </summary>
    public static void SilentUnlockMysteryClueByIndex(MysteryType MysteryType, int Index)
    {
        MysteryEntry result = FindMysteryClueByIndex(MysteryType, Index);
        if (result != null)
            result.World_HasThisClueBeenFound = true;
    }
    /// <summary>
    /// Scans linearly by stored Index, returning null for out-of-range types, unloaded mysteries or
    /// no match.
    /// </summary>
    public static MysteryEntry FindMysteryClueByIndex(MysteryType MysteryType, int Index)
    {
        if ((int)MysteryType < 0 || (int)MysteryType >= Lookup.Length)
            return null;
        Mystery mystery = Lookup[(int)MysteryType];
        if (mystery == null)
            return null;
        MysteryEntry possibility;
        for (int i = 0; i < mystery.Entries.Count; i++)
        {
            possibility = mystery.Entries[i];
            if (possibility.Index == Index)
                return possibility;
        }
        return null;
    }
}
