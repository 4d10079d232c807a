using System;
using System.Collections.Generic;

namespace Innemodul
{
    /// <summary>
    /// One situation in the copy plan of a file import: the situations its data is copied to.
    /// The plan comes from the import dialog as "NAME, target1, target2, __UPDATE__; NAME2,
    /// __NULL__; " (__REPLACE__ instead of __UPDATE__ replaces the targets' old data).
    /// </summary>
    public class SitNode
    {
        public Situasjon situasjon;
        public List<Situasjon> kopier = new List<Situasjon>();

        /// <summary>
        /// The (from, to) pairs of the plan, ordered so that no situation is overwritten before
        /// its own data has been copied on. Every target goes into DestSits, true when it is to be
        /// replaced. A situation copied onto itself gives no pair.
        /// </summary>
        public static List<Situasjon[]> GetSubsInOrder(string sitcopy, Dictionary<Situasjon, bool> DestSits, Konfigurasjon konfig)
        {
            List<SitNode> noder = new List<SitNode>();
            foreach (string direktiv in sitcopy.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                List<string> navn = new List<string>();
                foreach (string s in direktiv.Split(',')) if (s.Trim().Length > 0) navn.Add(s.Trim());
                if (navn.Count < 2) continue;
                Situasjon fra = konfig.FinnSituasjon(navn[0]);
                if (fra == null) throw new Exception("Ukjent situasjon '" + navn[0] + "'");
                bool erstatt = navn[navn.Count - 1] == "__REPLACE__";
                SitNode node = new SitNode { situasjon = fra };
                for (int i = 1; i < navn.Count; i++)
                {
                    if (navn[i] == "__UPDATE__" || navn[i] == "__REPLACE__" || navn[i] == "__NULL__") continue;
                    Situasjon til = konfig.FinnSituasjon(navn[i]);
                    if (til == null) throw new Exception("Ukjent situasjon '" + navn[i] + "'");
                    DestSits[til] = erstatt;
                    if (til != fra) node.kopier.Add(til);
                }
                noder.Add(node);
            }

            // A pair is taken once its target is no longer the source of a pair still waiting.
            List<Situasjon[]> res = new List<Situasjon[]>();
            List<Situasjon[]> igjen = new List<Situasjon[]>();
            foreach (SitNode n in noder)
                foreach (Situasjon til in n.kopier) igjen.Add(new[] { n.situasjon, til });
            while (igjen.Count > 0)
            {
                int idx = igjen.FindIndex(p => !igjen.Exists(q => q[0] == p[1]));
                if (idx < 0) idx = 0;   // A cycle cannot be ordered: the first pair goes first
                res.Add(igjen[idx]);
                igjen.RemoveAt(idx);
            }
            return res;
        }
    }
}
