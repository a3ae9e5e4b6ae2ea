using System;
	/// <summary>
	/// Different kinds of collision checks you can pass in
	/// </summary>
	[Flags]
	public enum CollisionFlags
	{
		/// <summary>
		/// Bit flags combined with OR. Every member must be a distinct power of two, and None must
		/// stay 0.
		/// </summary>
		None = 0,
		/// <summary>
		/// Treats a ghostly object as solid, which lets beam checks find blocking objects.
		/// </summary>
		IgnoreGhostlyConstraints = 1, //if this is flagged, then we're ignoring "Ghostly" on the provided object, and always acting as we would as if it were not ghostly... Useful for finding blocking objects with the beam flag tester
		/// <summary>
		/// Skips entities that are being rewound to an earlier position.
		/// </summary>
		IgnoreEntitiesThatAreHavingTheirMovementPlayedBack = 2, //this is used in various places to exclude entities being rewound to a previous place in time
		/// <summary>
		/// The two Ignore...BothCharactersOrMonsters flags skip same-kind pairs and save time.
		/// </summary>
		IgnoreCharactersWhenWeAreBothCharactersOrMonsters =  4, //to save some time
		IgnoreMonstersWhenWeAreBothCharactersOrMonsters = 8, //to save some time
		/// <summary>
		/// Without this flag a check stops at the first hit, usually without identifying what was
		/// hit. Setting it keeps the check scanning, which changes behavior and can cost
		/// performance. It is unrelated to CollisionFlavor.
		/// </summary>
		KeepsCheckingEvenAfterFoundEntityToCollideWith = 16 //Normally, when any collision check at all happens (other than passive Nudge Backs based on contact), it just returns TRUE once it finds what it hit....  usually without knowing the specific object that was hit in most cases
        //note that this has nothing to do with the collisionFlavor attribute
		//This could change behavior enormously, and result in some weird performance stuff, so be careful enabling this
	}
