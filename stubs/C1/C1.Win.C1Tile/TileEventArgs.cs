// Stands in for ComponentOne's C1.Win.C1Tile.TileEventArgs: names the tile of a tile event.
using System;

namespace C1.Win.C1Tile
{
    public class TileEventArgs : EventArgs
    {
        internal TileEventArgs(Tile tile)
        {
            Tile = tile;
        }

        public Tile Tile { get; }
    }
}
