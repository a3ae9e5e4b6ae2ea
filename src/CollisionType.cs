	/// <summary>
	/// Types of collisions we can have
	/// </summary>
	public enum CollisionType
	{
		/// <summary>
		/// Values are explicit, so stored numbers stay stable.
		/// </summary>
		WithActor = 0, //entity to entity
		WithWorldNoOverlap = 1, //entity to terrain that will immediately move it back so that it contacts terrain, but doesn't overlap it
		/// <summary>
		/// Terrain contact that allows a per-entity tolerance, based on _cornerNudgeContactAmount.
		/// </summary>
		WithWorldFlexible = 2, //entity to terrain that is a little bit flexible per-entity based on _cornerNudgeContactAmount
		/// <summary>
		/// Entity-to-entity contact that maximizes damage so the second party dies.
		/// </summary>
		Explosion = 3, //a very specific kind of entity to entity collision that maxes out the damage help so that it kills the second party
		SkipCollision = 4, //basically meaningless compared to just returning MOVE_OKAY entirely; was included at one point for debugging
		SmallExtraBorder = 5, //basically meaningless compared to just returning MOVE_OKAY entirely; was included at one point for debugging
		/// <summary>
		/// Lets the passer through but applies a speed halver while the two stay in contact.
		/// </summary>
		SlowingWhenInContactWithType = 6 //like withWorldFlexible, but if 2 entities come in contact with it, it returns MOVE_OKAY but adds a speed halver so that the passer through slows down
	}
