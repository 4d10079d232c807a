using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Felles statiske hjelperutiner for skjemaene i Innemodulen og hovedprogrammet
    /// </summary>
    public static class InModStatic
    {
        /// <summary>
        /// Gir tabellen det felles utseendet og lager de tre cellestilene skjemaene bruker:
        /// RW for celler som kan endres, RO for celler som bare vises, og RWC for avkrysnings-
        /// og valgkolonner som alltid kan endres (også på rader som ellers er skrivebeskyttet).
        /// </summary>
        /// <param name="dgv">Tabellen som får stilen</param>
        /// <param name="RW">Stil for redigerbare celler (blir tabellens standardstil)</param>
        /// <param name="RO">Stil for skrivebeskyttede celler</param>
        /// <param name="RWC">Stil for redigerbare avkrysnings-/valgceller</param>
        public static void SetCommonGridViewStyle(DataGridView dgv, out DataGridViewCellStyle RW, out DataGridViewCellStyle RO, out DataGridViewCellStyle RWC)
        {
            // The styles start from the grid's own default style, so the font and alignment the
            // designer gave the grid are kept.
            RW = new DataGridViewCellStyle(dgv.DefaultCellStyle);
            RW.BackColor = SystemColors.Window;
            RW.ForeColor = SystemColors.ControlText;
            RW.SelectionBackColor = SystemColors.Highlight;
            RW.SelectionForeColor = SystemColors.HighlightText;

            RO = new DataGridViewCellStyle(RW);
            RO.BackColor = SystemColors.Control;
            RO.ForeColor = SystemColors.ControlText;

            RWC = new DataGridViewCellStyle(RW);
            RWC.Alignment = DataGridViewContentAlignment.MiddleCenter;

            dgv.DefaultCellStyle = RW;
            dgv.GridColor = SystemColors.ControlDark;
            dgv.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
        }
    }
}
