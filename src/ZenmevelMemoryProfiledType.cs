/*
 * Tracks every instance of its subclasses through weak references, so that DoSample can report for
 * each concrete type how many instances died, stayed alive or appeared since the previous sample.
 * Each constructor registers an entry in a static list. DoSample compares each entry's current
 * liveness with the state stored at the last sample and writes a tab-separated summary file. It
 * then compacts the list once enough dead entries have been dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;

public abstract class ZenmevelMemoryProfiledType
{
	private sealed class ZenmevelMemoryProfilingEntry
	{
		public WeakReference WeakReference;
		public Type ReferencedObjectType;
		/// <summary>
		/// Starts false, so an instance that is alive at its first sample counts as newly alive.
		/// </summary>
		public bool WasAliveAtLastSample;

		public ZenmevelMemoryProfilingEntry( ZenmevelMemoryProfiledType Object )
		{
			WeakReference = new WeakReference( Object );
			ReferencedObjectType = Object.GetType();
			WasAliveAtLastSample = false;
		}
	}
	private sealed class ZenmevelMemoryProfilingSummaryItem
	{
		public Type SummaryItemType;
		public int CountOfWasAliveAndIsNoLonger;
		public int CountOfWasAliveAndIsStill;
		public int CountOfWasNotAliveAndNowIs;

		public ZenmevelMemoryProfilingSummaryItem( Type SummaryItemType )
		{
			this.SummaryItemType = SummaryItemType;
			CountOfWasAliveAndIsNoLonger = 0;
			CountOfWasAliveAndIsStill = 0;
			CountOfWasNotAliveAndNowIs = 0;
		}
	}

	private static List<ZenmevelMemoryProfilingEntry> entries = new List<ZenmevelMemoryProfilingEntry>();
	private static readonly List<ZenmevelMemoryProfilingSummaryItem> tempDebugSummaryItems = new List<ZenmevelMemoryProfilingSummaryItem>();

	protected ZenmevelMemoryProfiledType()
	{
		entries.Add( new ZenmevelMemoryProfilingEntry( this ) );
	}

	public static void DoSample( string OptionalSampleTitle, bool DoGarbageCollectionBeforeSample )
	{
		tempDebugSummaryItems.Clear();
		string fileName = Configuration.GetLocalApplicationDataFolder() + "ZenmevelProfiling.txt";
		if ( File.Exists( fileName ) )
			File.Delete( fileName );

		if ( DoGarbageCollectionBeforeSample )
			GC.Collect( System.GC.MaxGeneration, GCCollectionMode.Forced );

		ZenmevelMemoryProfilingEntry entry;

		bool wasAliveAtLastSample;
		bool isAlive;
		ZenmevelMemoryProfilingSummaryItem item;

		int countOfNulls = 0;
		for ( int forEntries = 0; forEntries < entries.Count; forEntries++ )
		{
			entry = entries[forEntries];
			if ( entry == null )
			{
				countOfNulls++;
				continue;
			}
			wasAliveAtLastSample = entry.WasAliveAtLastSample;
			if ( entry.WeakReference.IsAlive )
			{
				isAlive = true;
			}
			else
			{
				isAlive = false;
				// An entry that is dead at two samples in a row is nulled. An instance created and
				// collected between two samples is dropped at once without being counted. One that
				// was alive last time is first counted as no longer alive and is nulled at the
				// next sample.
				if ( !wasAliveAtLastSample )
					entries[forEntries] = null;
			}
			entry.WasAliveAtLastSample = isAlive;

			ZenmevelMemoryProfilingSummaryItem matchingItem = null;
			// A linear search by exact runtime type, so each subclass gets its own row rather than
			// sharing its base type's row.
			for ( int forItems = 0; forItems < tempDebugSummaryItems.Count; forItems++ )
			{
				item = tempDebugSummaryItems[forItems];
				if ( item.SummaryItemType != entry.ReferencedObjectType )
					continue;
				matchingItem = item;
				break;
			}
			if ( matchingItem == null )
			{
				matchingItem = new ZenmevelMemoryProfilingSummaryItem( entry.ReferencedObjectType );
				tempDebugSummaryItems.Add( matchingItem );
			}

			if ( wasAliveAtLastSample && !isAlive )
				matchingItem.CountOfWasAliveAndIsNoLonger++;
			if ( wasAliveAtLastSample && isAlive )
				matchingItem.CountOfWasAliveAndIsStill++;
			if ( !wasAliveAtLastSample && isAlive )
				matchingItem.CountOfWasNotAliveAndNowIs++;
		}

		// Sorts by instances alive now (still alive plus newly alive), highest first, then by type
		// name. For example, a type with 5 still alive and 2 new (7 in all) comes after a type
		// with 10.
		tempDebugSummaryItems.Sort( delegate ( ZenmevelMemoryProfilingSummaryItem Left, ZenmevelMemoryProfilingSummaryItem Right )
		{
			int sum1 = ( Right.CountOfWasAliveAndIsStill + Right.CountOfWasNotAliveAndNowIs ).CompareTo( Left.CountOfWasAliveAndIsStill + Left.CountOfWasNotAliveAndNowIs );
			if ( sum1 != 0 )
				return sum1;
			return Left.SummaryItemType.Name.CompareTo( Right.SummaryItemType.Name );
		} );

		using ( StreamWriter writer = new StreamWriter( fileName ) )
		{
			writer.Write( DateTime.Now.ToString() );
			if ( OptionalSampleTitle != null && OptionalSampleTitle.Length > 0 )
			{
				writer.Write( ' ' );
				writer.Write(OptionalSampleTitle);
			}
			writer.Write( Environment.NewLine );

			writer.Write( "TypeName" );
			writer.Write( "\tWasAliveAndIsNoLonger" );
			writer.Write( "\tWasAliveAndStillIs" );
			writer.Write( "\tWasNotAliveAndNowIs" );
			writer.Write( Environment.NewLine );

			for ( int forItems = 0; forItems < tempDebugSummaryItems.Count; forItems++ )
			{
				item = tempDebugSummaryItems[forItems];
				writer.Write( item.SummaryItemType.Name );
				writer.Write( '\t' );
				writer.Write( item.CountOfWasAliveAndIsNoLonger );
				writer.Write( '\t' );
				writer.Write( item.CountOfWasAliveAndIsStill );
				writer.Write( '\t' );
				writer.Write( item.CountOfWasNotAliveAndNowIs );
				writer.Write( Environment.NewLine );
			}
			writer.Close();
		}
		tempDebugSummaryItems.Clear();

		//clear out old nulls
		if ( countOfNulls * 2 <= entries.Count )
		{
			// countOfNulls counts only entries that were already null when this sample began, not
			// those nulled during it. The list is rebuilt only when they make up more than half of
			// it: with 51 nulls out of 100 it is rebuilt, while with 50 out of 100 it returns
			// here.
			return;
		}
		List<ZenmevelMemoryProfilingEntry> oldEntries = entries;
		entries = new List<ZenmevelMemoryProfilingEntry>();
		for ( int forEntries = 0; forEntries < oldEntries.Count; forEntries++ )
		{
			entry = oldEntries[forEntries];
			if ( entry == null )
				continue;
			entries.Add( entry );
		}
		oldEntries.Clear();
	}
}
