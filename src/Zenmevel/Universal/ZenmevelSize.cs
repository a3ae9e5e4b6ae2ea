/*
 * A width and height pair of ints. Create fills both fields, ToString prints them as (w,h), and
 * ZeroZeroInstance holds the zero size.
 */
using UnityEngine;

namespace Zenmevel.Universal
{
    public struct ZenmevelSize
    {
        public int Width;
        public int Height;

        public static ZenmevelSize Create( int Width, int Height ) {
            ZenmevelSize toReturn;
            toReturn.Width = Width;
            toReturn.Height = Height;
            return toReturn;
        }

        public override string ToString() {
            return string.Format( "({0},{1})", this.Width, this.Height );
        }

        public static ZenmevelSize ZeroZeroInstance = ZenmevelSize.Create( 0, 0 );
    }
}
