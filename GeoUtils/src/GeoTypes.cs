using System;

namespace GeoUtils
{
    /// <summary>
    /// Compass direction in eight sectors. The numbers are the codes of the database's direction
    /// table: 0 Ukjent, 1 N, 2 NE, 3 E, 4 SE, 5 S, 6 SW, 7 W, 8 NW. The other names are the
    /// spellings the callers use for the same values: Norwegian words (Nord ... Nordvest) and the
    /// CadnaA import's letters (NO, O, SO, SV, V, NV, ingen).
    /// </summary>
    public enum enHimmelretning
    {
        // Declared in value order. ToString looks a value up by binary search over the values in
        // this order, so among names with the same value it returns the one where that search
        // lands, not the first declared. Each primary name stands at that place, so ToString
        // gives Ukjent, N, NE ... NW (checked under Mono). Adding or moving a name moves the
        // landing places.
        Ukjent = 0,
        ingen = Ukjent,
        N = 1,
        Nord = N,
        Nordøst = NE,
        NE = 2,
        NO = NE,
        Øst = E,
        E = 3,
        O = E,
        Sørøst = SE,
        SE = 4,
        SO = SE,
        Sør = S,
        S = 5,
        Sørvest = SW,
        SV = SW,
        SW = 6,
        Vest = W,
        V = W,
        W = 7,
        Nordvest = NW,
        NW = 8,
        NV = NW
    }

    /// <summary>
    /// Side of a directed line that a point lies on, seen along the direction.
    /// </summary>
    public enum enVecSide
    {
        left,
        right
    }

    /// <summary>
    /// An edge of a triangulation from org to dest; a point keeps one as entry_pt, the edge it
    /// was reached through.
    /// </summary>
    public class DCTedge
    {
        public point org, dest;
    }
}
