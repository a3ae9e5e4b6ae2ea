/*
 * Location rejection flags: the tiles bit (2) is also the map-edge bit, so the two can't be told
 * apart.
 */
using System;

[Flags]
public enum InvalidLocationTypeFlags
{
    None,
    CollidedWithEntity,
    CollidedWithTiles,
    
    CollidedWithEdgesOfMap = CollidedWithTiles,
}
