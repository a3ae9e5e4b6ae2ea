/*
 * Builds a table with one entry per particle pattern and fills it from Configuration/Particles.xml
 * with spawning profiles sorted into four lists: on trigger, per frame, on death and always-on
 * repeating. Initialize prefills Lookup and then reads the file. Each "g" element picks a pattern
 * and clears its lists, and each "p" child under it becomes one profile that is added to the lists
 * by count. Bad enum names and bad numbers fall back to defaults and report a message, while
 * unknown element names throw. The static fields lastParticlePattern and lastNonSimEffectType
 * record the element being read, so number-parse messages can name it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// PARTICLE EFFECTS
/// Their information is stored as governed by the Configuration\Particles.xml file
/// </summary>
public class ParticlePatternData
{
    /// <summary>
    /// Indexed by (int)ParticlePattern. Initialize writes one slot for each value from None up to
    /// but not including Length, so Length must not exceed 857 or the prefill throws
    /// IndexOutOfRangeException.
    /// </summary>
    public readonly static ParticlePatternData[] Lookup = new ParticlePatternData[857];
    /// <summary>
    /// Makes Initialize a one-time call. A reload goes through
    /// ReadAllExternalConfigurationDataFromDisk directly, and that is why ProcessPattern clears
    /// lists before refilling them.
    /// </summary>
    private static bool HasInitialized = false;

    public ParticlePattern Pattern;
    /// <summary>
    /// A list can hold the same profile object several times, and one profile can sit in several
    /// lists. The number of entries is the count given in the XML, so a profile with ondeath="2"
    /// appears twice in the on-death list.
    /// </summary>
    public List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public List<NonSimEffectSpawningProfile> AlwaysOnRepeatingNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();

    public ParticlePatternData( ParticlePattern Pattern )
    {
        this.Pattern = Pattern;
    }

    /// <summary>
    /// Empties all four lists but keeps Pattern, so the entry stays in Lookup and can be refilled
    /// on reload.
    /// </summary>
    public void Clear()
    {
        this.OnTriggerNonSimEffectSpawningProfiles.Clear();
        this.PerFrameNonSimEffectSpawningProfiles.Clear();
        this.OnDeathNonSimEffectSpawningProfiles.Clear();
        this.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Clear();
    }

    /// <summary>
    /// Appends the same Profile reference TimesToAdd times, and zero or negative adds nothing. For
    /// example, 3 gives three entries that point at one object, so a later change to that profile
    /// shows through all three.
    /// </summary>
    public void AddPerFrameNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 )
            return;

        for ( int i = 0; i < TimesToAdd; i++ )
            this.PerFrameNonSimEffectSpawningProfiles.Add( Profile );
    }

    /// <summary>
    /// Same rule as the per-frame adder: TimesToAdd copies of one reference, and nothing when the
    /// count is not positive.
    /// </summary>
    public void AddOnDeathNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 )
            return;

        for ( int i = 0; i < TimesToAdd; i++ )
            this.OnDeathNonSimEffectSpawningProfiles.Add( Profile );
    }

    /// <summary>
    /// Same rule as the per-frame adder, applied to the on-trigger list.
    /// </summary>
    public void AddOnTriggerNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 )
            return;

        for ( int i = 0; i < TimesToAdd; i++ )
            this.OnTriggerNonSimEffectSpawningProfiles.Add( Profile );
    }

    /// <summary>
    /// Same rule as the per-frame adder, applied to the always-on list. ProcessParticle also sets
    /// LoopAnimation when this count is positive.
    /// </summary>
    public void AddAlwaysOnRepeatingNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 )
            return;

        for ( int i = 0; i < TimesToAdd; i++ )
            this.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Add( Profile );
    }

    /// <summary>
    /// Matches enum names regardless of case, and Enum.Parse also accepts numeric strings. On
    /// failure it shows a red on-screen message, logs it and returns None, which makes
    /// ProcessPattern skip the whole element.
    /// </summary>
    public static ParticlePattern ParseFromString( string Value )
    {
        try
        {
            return (ParticlePattern)Enum.Parse( typeof(ParticlePattern), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown ParticlePattern '" + Value + "'", ColorMath.LightRed );
            Debug.Log( "Unknown ParticlePattern '" + Value + "'" );
            return ParticlePattern.None;
        }
    }

    /// <summary>
    /// An unrecognised shader name falls back to Normal after reporting, so a bad value never stops
    /// loading.
    /// </summary>
    public static ShaderType ParseShaderTypeFromString( string Value )
    {
        try
        {
            return (ShaderType)Enum.Parse( typeof(ShaderType), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown ShaderType '" + Value + "'", ColorMath.LightRed );
            Debug.Log( "Unknown ShaderType '" + Value + "'" );
            return ShaderType.Normal;
        }
    }

    /// <summary>
    /// An unrecognised level falls back to PreCentral after reporting.
    /// </summary>
    public static NonSimEffectLevel ParseNonSimEffectLevelFromString( string Value )
    {
        try
        {
            return (NonSimEffectLevel)Enum.Parse( typeof(NonSimEffectLevel), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown NonSimEffectLevel '" + Value + "'", ColorMath.LightRed );
            Debug.Log( "Unknown NonSimEffectLevel '" + Value + "'" );
            return NonSimEffectLevel.PreCentral;
        }
    }

    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        // The flag is set before loading. If reading the XML throws, later calls still return
        // early and do not retry.
        HasInitialized = true;

        //First, prefill the registry, so that it has one entry for every possible particle pattern, no matter what.
        for ( ParticlePattern pp = ParticlePattern.None; pp < ParticlePattern.Length; pp++ )
        {
            ParticlePatternData data = new ParticlePatternData( pp );

            Lookup[ (int)pp ] = data;
        }

        // Patterns missing from the file keep their prefilled entries with empty lists.
        ReadAllExternalConfigurationDataFromDisk();
    }

    public static void ReadAllExternalConfigurationDataFromDisk()
    {
        // The path is built by plain concatenation, so CurrentDirectory must already end with a
        // separator. A missing folder or file returns without any message.
        string directoryPath = Configuration.CurrentDirectory + "Configuration/";
        if ( !Directory.Exists( directoryPath ) )
            return;

        string filePath = directoryPath + "Particles.xml";
        if ( !File.Exists( filePath ) )
            return;

        XmlDocument doc = null;
        XmlElement root = null;

        try
        {
            doc = new XmlDocument();
            // Malformed XML or an unreadable file throws here. The catch below records the error
            // in ParticleScriptErrors.txt and stops loading.
            doc.Load( filePath );
            root = doc.DocumentElement;
        }
        catch ( Exception e )
        {
            Configuration.WriteToErrorFile( "ParticleScriptErrors.txt", "Error Opening file: " + e, filePath );
            return;
        }

        if ( root == null )
        {
            Configuration.WriteToErrorFile( "ParticleScriptErrors.txt", "Missing root xml element in file", filePath );
            return;
        }

        // Exceptions thrown while processing elements are not caught here and pass to the caller.
        ProcessLoadedXml( root );
    }

    /// <summary>
    /// At the top level only comments and "g" elements are allowed. Any other name throws, which
    /// stops the rest of the file, while patterns read before it keep their new data.
    /// </summary>
    protected static void ProcessLoadedXml( XmlElement Root )
    {
        XmlNodeList children = Root.ChildNodes;

        for ( int i = 0; i < children.Count; i++ )
        {
            XmlNode rootNode = children[ i ];

            switch ( rootNode.Name )
            {
                case "#comment":
                    break;
                case "g":
                    ProcessPattern( rootNode );
                    break;
                default:
                    throw new Exception( "Unknown particle pattern node name '" + rootNode.Name + "'" );
            }
        }
    }

    /// <summary>
    /// Set by ProcessParticle at the start of each "p" element and read only by the messages in
    /// ParseFloat and ParseInt. They tell which element held the bad number.
    /// </summary>
    private static ParticlePattern lastParticlePattern = ParticlePattern.None;
    private static NonSimEffectType lastNonSimEffectType = NonSimEffectType.None;

    /// <summary>
    /// A missing or unrecognised pattern attribute skips this element and all its children. An
    /// unrecognised name also reports a message through ParseFromString.
    /// </summary>
    private static void ProcessPattern( XmlNode PatternNode )
    {
        //the first step of reading this data is to identify the root key
        ParticlePattern key = ParticlePattern.None;
        if ( PatternNode.Attributes[ "pattern" ] != null )
            key = ParseFromString( PatternNode.Attributes[ "pattern" ].Value );
        if ( key == ParticlePattern.None )
            return;

        //have to be valid
        ParticlePatternData data = Lookup[(int)key];
        // Stays null only for an index the prefill in Initialize did not reach.
        if ( data == null )
            return;

        //need to clear out the old profiles in case someone reloaded
        data.Clear();

        // If two "g" elements name the same pattern, the second one clears what the first added,
        // so only the last one counts.
        XmlNodeList children = PatternNode.ChildNodes;

        for ( int i = 0; i < children.Count; i++ )
        {
            XmlNode actionNode = children[ i ];

            switch ( actionNode.Name )
            {
                // Here continue and break do the same thing, since nothing follows the switch
                // inside the loop.
                case "#comment":
                    continue;
                case "p":
                    ProcessParticle( data, actionNode );
                    break;
                default:
                    throw new Exception( "Unknown particle node name '" + actionNode.Name + "'" );
            }
        }
    }

    /// <summary>
    /// Turns one "p" element into a single profile. For example, name="X" ondeath="2" alwayson="1"
    /// gives one profile that sits twice in the on-death list and once in the always-on list, with
    /// LoopAnimation true. Any attribute left out keeps whatever Create set.
    /// </summary>
    private static void ProcessParticle( ParticlePatternData PatternData, XmlNode Node )
    {
        lastParticlePattern = PatternData.Pattern;
        string[] args = null;

        //first, extract the type (required)
        XmlAttribute attr = null;
        NonSimEffectType type = NonSimEffectType.None;
        int y = 0;
        int onDeath = 0;
        int perFrame = 0;
        int onTrigger = 0;
        int alwaysOn = 0;

        attr = Node.Attributes[ "name" ];
        if ( attr != null )
            type = NonSimEffectTypeData.ParseFromString( attr.Value );
        lastNonSimEffectType = type;
        // A missing or unknown name drops the element before any other attribute is read.
        if ( type == NonSimEffectType.None )
            return;

        attr = Node.Attributes[ "y" ];
        if ( attr != null )
            y = ParseInt( attr.Value );
        attr = Node.Attributes[ "ondeath" ];
        if ( attr != null )
            onDeath = ParseInt( attr.Value );
        attr = Node.Attributes[ "perframe" ];
        if ( attr != null )
            perFrame = ParseInt( attr.Value );
        attr = Node.Attributes[ "ontrigger" ];
        if ( attr != null )
            onTrigger = ParseInt( attr.Value );
        attr = Node.Attributes[ "alwayson" ];
        if ( attr != null )
            alwaysOn = ParseInt( attr.Value );

        // When all four counts are zero, no profile is created. A negative count still passes this
        // check, but the adders ignore it, so a profile can be built that no list holds.
        if ( onDeath == 0 && perFrame == 0 && onTrigger == 0 && alwaysOn == 0 )
            return;

        // The profile goes into the lists before its other attributes are read. Because the lists
        // hold the reference, the setters below still reach every entry.
        NonSimEffectSpawningProfile profile = NonSimEffectSpawningProfile.Create( type, y );
        PatternData.AddOnDeathNonSimEffectSpawningProfiles( profile, onDeath );
        PatternData.AddPerFrameNonSimEffectSpawningProfiles( profile, perFrame );
        PatternData.AddOnTriggerNonSimEffectSpawningProfiles( profile, onTrigger );
        PatternData.AddAlwaysOnRepeatingNonSimEffectSpawningProfiles( profile, alwaysOn );

        profile.LoopAnimation = (alwaysOn > 0);

        attr = Node.Attributes[ "offs" ];
        if ( attr != null )
        {
            // Whitespace is removed and the value split on commas, so "1, 2, 3, 4" gives four
            // parts. A different number of parts is ignored without a message.
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            if ( args.Length == 4 )
                profile.SetOffsets( ParseInt( args[ 0 ] ), ParseInt( args[ 1 ] ), ParseInt( args[ 2 ] ), ParseInt( args[ 3 ] ) );
        }
        attr = Node.Attributes[ "mov" ];
        if ( attr != null )
        {
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            // Accepts either two floats, or two floats followed by two ints, and chooses the
            // matching SetMovement overload. Any other count is ignored.
            if ( args.Length == 2 )
                profile.SetMovement( ParseFloat( args[ 0 ] ), ParseFloat( args[ 1 ] ) );
            else if ( args.Length == 4 )
                profile.SetMovement( ParseFloat( args[ 0 ] ), ParseFloat( args[ 1 ] ), ParseInt( args[ 2 ] ), ParseInt( args[ 3 ] ) );
        }
        attr = Node.Attributes[ "rot" ];
        if ( attr != null )
        {
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            if ( args.Length == 4 )
                profile.SetRotations( ParseFloat( args[ 0 ] ), ParseFloat( args[ 1 ] ), ParseFloat( args[ 2 ] ), ParseFloat( args[ 3 ] ) );
        }
        attr = Node.Attributes[ "sca" ];
        if ( attr != null )
        {
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            // Scale needs exactly five parts, and any other count leaves scale unchanged.
            if ( args.Length == 5 )
                profile.SetScale( ParseFloat( args[ 0 ] ), ParseFloat( args[ 1 ] ), ParseFloat( args[ 2 ] ), ParseFloat( args[ 3 ] ), ParseFloat( args[ 4 ] ) );
        }
        attr = Node.Attributes[ "fade" ];
        if ( attr != null )
        {
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            // Fades need exactly six parts.
            if ( args.Length == 6 )
                profile.SetFades( ParseFloat( args[ 0 ] ), ParseFloat( args[ 1 ] ), ParseFloat( args[ 2 ] ), ParseFloat( args[ 3 ] ), ParseFloat( args[ 4 ] ), ParseFloat( args[ 5 ] ) );
        }
        attr = Node.Attributes[ "delay" ];
        if ( attr != null )
        {
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            // Delay needs exactly two parts.
            if ( args.Length == 2 )
                profile.SetDelay( ParseFloat( args[ 0 ] ), ParseFloat( args[ 1 ] ) );
        }
        attr = Node.Attributes[ "anim" ];
        if ( attr != null )
            profile.AnimatorSpeed = ParseFloat( attr.Value );
        attr = Node.Attributes[ "infront" ];
        if ( attr != null )
            profile.OffsetInFrontOf = ParseInt( attr.Value );
        attr = Node.Attributes[ "infront_minspeed" ];
        if ( attr != null )
            profile.OffsetInFrontOfMinSpeed = ParseInt( attr.Value );
        attr = Node.Attributes[ "emiss" ];
        if ( attr != null )
            profile.SecondsBetweenEmissions = ParseFloat( attr.Value );
        attr = Node.Attributes[ "shad" ];
        if ( attr != null )
            profile.Shader = ParseShaderTypeFromString( attr.Value );
        attr = Node.Attributes[ "level" ];
        if ( attr != null )
            profile.NonSimEffectLevel = ParseNonSimEffectLevelFromString( attr.Value );
        attr = Node.Attributes[ "stayrelative" ];
        if ( attr != null )
            profile.ShouldStayRelativeToEntity = attr.Value == "true";
        attr = Node.Attributes[ "allowmirrorx" ];
        if ( attr != null )
            profile.AllowMirrorOnXAxis = attr.Value == "true";
        attr = Node.Attributes[ "allowmirrory" ];
        if ( attr != null )
            profile.AllowMirrorOnYAxis = attr.Value == "true";
        attr = Node.Attributes[ "hidewhenadditivedisabled" ];
        if ( attr != null )
            profile.ShouldHideWhenAdditiveBlendingDisabled = attr.Value == "true";
        attr = Node.Attributes[ "diffuse" ];
        if ( attr != null )
        {
            args = Regex.Replace( attr.Value, @"\s", "" ).Split( ',' );
            // Needs exactly three integer parts, passed in order to ColorMath.FromRGB.
            if ( args.Length == 3 )
                profile.DiffuseColor = ColorMath.FromRGB( ParseInt( args[ 0 ] ), ParseInt( args[ 1 ] ), ParseInt( args[ 2 ] ) );
        }
        attr = Node.Attributes[ "gravity" ];
        if ( attr != null )
            profile.GravityRate = ParseFloat( attr.Value );
        attr = Node.Attributes[ "hueshift" ];
        if ( attr != null )
            profile.HueShift = ParseFloat( attr.Value );
        attr = Node.Attributes[ "fillentitybounds" ];
        if ( attr != null )
            profile.FillBoundingBoxOfEntity = attr.Value == "true";
        attr = Node.Attributes[ "createextrasfromentitybounds" ];
        if ( attr != null )
            profile.CreateExtrasFromBoundingBoxOfEntity = ParseInt( attr.Value );
        attr = Node.Attributes[ "skipwarningsfromcreateextrasfromentitybounds" ];
        if ( attr != null )
            profile.SkipWarningsFromExtrasCreationOnBoundingBoxOfEntity = attr.Value == "true";
    }

    /// <summary>
    /// Convert.ToSingle reads the text with the current culture's number format. A null gives 0
    /// without a message, while text that cannot be read, such as an empty part from "1,,2",
    /// reports the last pattern and effect type and gives 0.
    /// </summary>
    private static float ParseFloat( String Value )
    {
        float val;
        try
        {
            val = Convert.ToSingle( Value );
        }
        catch
        {
            Debug.Log( "Could not parse value '" + Value + "' as float. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType );
            ZenmevelGUIManager.Instance.AddLocalMessage( "Could not parse value '" + Value + "' as float. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType, ColorMath.LightRed );
            val = 0;
        }
        return val;
    }

    /// <summary>
    /// Fractional text such as "1.5" and values outside the int range cannot be converted, so they
    /// report a message and give 0. Reading a count as 0 means that list gets no entries.
    /// </summary>
    private static int ParseInt( String Value )
    {
        int val;
        try
        {
            val = Convert.ToInt32( Value );
        }
        catch
        {
            Debug.Log( "Could not parse value '" + Value + "' as int32. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType );
            ZenmevelGUIManager.Instance.AddLocalMessage( "Could not parse value '" + Value + "' as int32. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType, ColorMath.LightRed );
            val = 0;
        }
        return val;
    }
}
