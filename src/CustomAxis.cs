/*
 * Directional input axes, with each direction as its own member: left and right, up and down,
 * positive and negative for the 3rd through 8th axes, and scrollwheel up and down.
 */
using SysDiag = System.Diagnostics;
using SysIO = System.IO;
using SysTasks = System.Threading.Tasks;
using UnityEngine;

    public enum CustomAxis
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Positive3rd,
        Negative3rd,
        Positive4th,
        Negative4th,
        Positive5th,
        Negative5th,
        Positive6th,
        Negative6th,
        Positive7th,
        Negative7th,
        Positive8th,
        Negative8th,
        ScrollwheelUp,
        ScrollwheelDown,

        /// <summary>
        /// Length equals 19, one past ScrollwheelDown at 18.
        /// </summary>
        Length
    }
