/*
 * Builds a shared table of per-type metadata for continent events, plus event records that point
 * into it. Each type's class decides which optional fields an event carries, which serialized tail
 * it has, and how its name, description and icon are produced. Initialize must run before any
 * factory or DeserializeFrom call, because these index Lookup and read the entry's Class. Mission
 * completions also index MissionTypeData.Lookup. SerializeTo and DeserializeFrom must keep the
 * same field order.
 */
using System;
using UnityEngine;
using Lidgren.Network;

public class ContinentEventTypeData
{
    public readonly ContinentEventType Type;
    public readonly ContinentEventClass Class;
    public readonly string BaseName;
    public readonly string BaseDescription;
    public readonly GameImage BasicIcon;
    /// <summary>
    /// Set only for OverlordKilled and the four tier events; every other type leaves it null.
    /// </summary>
    public readonly string MessageFor_PopUpDoNotWorryMessageIfLocalPlayer = null;
    
    /// <summary>
    /// The switch picks Class and whether text and icon are loaded. For OverlordKilled the keys
    /// become "ContinentEventType_Name_OverlordKilled" and
    /// "ContinentEventType_Desc_OverlordKilled", and the icon path becomes
    /// "Misc/ContinentEvents/OverlordKilled" at size 64.
    /// </summary>
    public ContinentEventTypeData( ContinentEventType Type )
    {
        this.Type = Type;
        bool deriveName = true;
        bool deriveIcon = true;
        switch ( Type )
        {
            #region none
            // These get neither text nor icon, so BaseName, BaseDescription and BasicIcon stay
            // null.
            case ContinentEventType.None:
            case ContinentEventType.Length:
                {
                    deriveName = false;
                    deriveIcon = false;
                    Class = ContinentEventClass.GeneralNotice;
                }
                break;
            #endregion
            #region killed entity
            case ContinentEventType.OverlordKilled:
                {
                    Class = ContinentEventClass.KilledEntity;
                    MessageFor_PopUpDoNotWorryMessageIfLocalPlayer = Language.Current.GetValue( "TutorialPopUpDoNotWorryMessage_OverlordKilled" );
                }
                break;
            case ContinentEventType.LieutenantKilled:
            case ContinentEventType.NPCKilled:
            case ContinentEventType.PlayerCharacterKilled:
                {
                    Class = ContinentEventClass.KilledEntity;
                }
                break;
            #endregion
            #region mission completion
            // No icon is loaded because GetIcon takes mission icons from MissionTypeData. The name
            // is still loaded as a format string that receives the mission's name.
            case ContinentEventType.GuardianPowerMissionComplete:
            case ContinentEventType.SecretMissionComplete:
            case ContinentEventType.WorldMapMissionComplete:
                {
                    deriveIcon = false;
                    Class = ContinentEventClass.MissionCompletion;
                }
                break;
            #endregion
            #region general notice
            case ContinentEventType.ContinentReachesTier2:
            case ContinentEventType.ContinentReachesTier3:
            case ContinentEventType.ContinentReachesTier4:
            case ContinentEventType.ContinentReachesTier5:
                {
                    Class = ContinentEventClass.GeneralNotice;
                    MessageFor_PopUpDoNotWorryMessageIfLocalPlayer = Language.Current.GetValue( "TutorialPopUpDoNotWorryMessage_ContinentReachesTier" );
                }
                break;
            #endregion
            // An unlisted type is only reported. Class keeps the enum's default value, while name
            // and icon are still loaded.
            default:
                ZenmevelDebugging.TellTheDeveloper("No switch statement defined for ContinentEventType " + Type + "!" );
                break;
        }
        
        //load up the data
        if (deriveName)
        {
            BaseName = Language.Current.GetValue("ContinentEventType_Name_" + this.Type.ToString());
            BaseDescription = Language.Current.GetValue("ContinentEventType_Desc_" + this.Type.ToString());
        }
        if ( deriveIcon )
            BasicIcon = Game.Instance.LoadImage("Misc/ContinentEvents/" + this.Type, 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
    }

    /// <summary>
    /// Indexed by the integer value of the type. The Length value itself has no slot.
    /// </summary>
    public static ContinentEventTypeData[] Lookup = new ContinentEventTypeData[(int)ContinentEventType.Length];
    private static bool HasInitialized = false;

    /// <summary>
    /// Repeated calls return early. Until this runs, Lookup holds nulls, and any factory would
    /// throw when it reads TypeData.Class.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;
        // Creates one entry for each integer from 0 up to Length minus one, None included.
        for (ContinentEventType type = 0; type < ContinentEventType.Length; type++)
        {
            Lookup[(int)type] = new ContinentEventTypeData( type );
        }
    }
}

public class ContinentEvent
{
    public int ContinentID;
    public ContinentEventTypeData TypeData;
    public long WorldSecond;
    public string NameOfRelatedEntity;
    public MissionTypeData MissionTypeData = null;

    /// <summary>
    /// Private, so events come only from the factories or DeserializeFrom, which fill the fields
    /// that match the class.
    /// </summary>
    private ContinentEvent()
    {
    }

    /// <summary>
    /// A type whose class isn't KilledEntity is reported but still returned. NameOfRelatedEntity is
    /// kept regardless.
    /// </summary>
    public static ContinentEvent CreateKilledEntity( int ContinentID, ContinentEventType Type, long WorldSecond, String NameOfRelatedEntity )
    {
        ContinentEvent ret = new ContinentEvent();
        ret.ContinentID = ContinentID;
        ret.TypeData = ContinentEventTypeData.Lookup[ (int)Type ];
        ret.WorldSecond = WorldSecond;
        ret.NameOfRelatedEntity = NameOfRelatedEntity;
        if ( ret.TypeData.Class != ContinentEventClass.KilledEntity )
            ZenmevelDebugging.TellTheDeveloper("CreateKilledEntity called for type " + ret.TypeData.Type );
        return ret;
    }

    /// <summary>
    /// No extra field is stored; GetName and GetDescription return the type's text unformatted.
    /// </summary>
    public static ContinentEvent CreateGeneralNotice(int ContinentID, ContinentEventType Type, long WorldSecond)
    {
        ContinentEvent ret = new ContinentEvent();
        ret.ContinentID = ContinentID;
        ret.TypeData = ContinentEventTypeData.Lookup[(int)Type];
        ret.WorldSecond = WorldSecond;
        if (ret.TypeData.Class != ContinentEventClass.GeneralNotice)
            ZenmevelDebugging.TellTheDeveloper("CreateGeneralNotice called for type " + ret.TypeData.Type);
        return ret;
    }

    public static ContinentEvent CreateMissionCompletion(int ContinentID, ContinentEventType Type, long WorldSecond, MissionType MissionType)
    {
        ContinentEvent ret = new ContinentEvent();
        ret.ContinentID = ContinentID;
        ret.TypeData = ContinentEventTypeData.Lookup[(int)Type];
        ret.WorldSecond = WorldSecond;
        // The global:: prefix reaches the MissionTypeData type, since the field of the same name
        // would otherwise hide it.
        ret.MissionTypeData = global::MissionTypeData.Lookup[(int)MissionType];
        if (ret.TypeData.Class != ContinentEventClass.MissionCompletion)
            ZenmevelDebugging.TellTheDeveloper("CreateMissionCompletion called for type " + ret.TypeData.Type);
        return ret;
    }

    /// <summary>
    /// Writes continent, type as an int, and world second, then a tail chosen by class. Killed
    /// entities add the name, missions add the mission type, and general notices add nothing.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add(ContinentID);
        Buffer.AddDelimiterAnd( (int)this.TypeData.Type );
        Buffer.AddDelimiterAnd(WorldSecond);
        switch ( this.TypeData.Class )
        {
            case ContinentEventClass.KilledEntity:
                Buffer.AddDelimiterAnd(NameOfRelatedEntity);
                break;
            case ContinentEventClass.MissionCompletion:
                Buffer.AddDelimiterAnd( (int)MissionTypeData.Type);
                break;
        }
    }

    /// <summary>
    /// Reads in the same order as SerializeTo, and the type just read decides which tail follows. A
    /// type value outside Lookup's range throws IndexOutOfRangeException.
    /// </summary>
    public static ContinentEvent DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion )
    {
        ContinentEvent ret = new ContinentEvent();
        ret.ContinentID = InputBuffer.ReadInt32();
        ret.TypeData = ContinentEventTypeData.Lookup[ InputBuffer.ReadInt32() ];
        ret.WorldSecond = InputBuffer.ReadInt64();
        switch ( ret.TypeData.Class )
        {
            case ContinentEventClass.KilledEntity:
                ret.NameOfRelatedEntity = InputBuffer.ReadString();
                break;
            case ContinentEventClass.MissionCompletion:
                ret.MissionTypeData = global::MissionTypeData.Lookup[InputBuffer.ReadInt32()];
                break;
        }
        return ret;
    }


    /// <summary>
    /// Killed-entity and general-notice events share their type's icon, while a mission completion
    /// shows the icon of its own mission.
    /// </summary>
    public GameImage GetIcon()
    {
        switch ( this.TypeData.Class )
        {
            case ContinentEventClass.KilledEntity:
            case ContinentEventClass.GeneralNotice:
                return TypeData.BasicIcon;

            case ContinentEventClass.MissionCompletion:
                return MissionTypeData.GetIcon();
        }
        // Reached only for a class value that none of the cases above handle.
        ZenmevelDebugging.TellTheDeveloper("No switch statement defined for GetIcon ContinentEventClass " + this.TypeData.Class + "!" );
        return null;
    }
    public string GetName()
    {
        switch (TypeData.Class)
        {
            case ContinentEventClass.KilledEntity:
                // BaseName acts as a format string with the entity name as argument 0. With "{0}
                // has fallen" and "Ara", the result is "Ara has fallen".
                return String.Format( TypeData.BaseName, NameOfRelatedEntity );
            case ContinentEventClass.MissionCompletion:
                // Argument 0 is the mission's own name, so one completion type's text can cover
                // many missions.
                return String.Format(TypeData.BaseName, MissionTypeData.BaseName); 
            case ContinentEventClass.GeneralNotice:
                // Returned unformatted, so braces in this text appear literally.
                return TypeData.BaseName;
        }
        ZenmevelDebugging.TellTheDeveloper("No switch statement defined for BaseName ContinentEventClass " + this.TypeData.Class + "!");
        return "???";
    }
    public string GetDescription()
    {
        switch (TypeData.Class)
        {
            case ContinentEventClass.KilledEntity:
                // Uses the same argument as GetName, so a placeholder in the description receives
                // the same name as the title.
                return String.Format(TypeData.BaseDescription, NameOfRelatedEntity);
            case ContinentEventClass.MissionCompletion:
                return String.Format(TypeData.BaseDescription, MissionTypeData.BaseName);
            case ContinentEventClass.GeneralNotice:
                return TypeData.BaseDescription;
        }
        // Unhandled classes return "???" rather than null, so callers always get a string.
        ZenmevelDebugging.TellTheDeveloper("No switch statement defined for GetDescription ContinentEventClass " + this.TypeData.Class + "!");
        return "???";
    }
}
