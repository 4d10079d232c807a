using System.Collections.Generic;
using System.Collections.Concurrent;
using CommonUtils;
using System.Windows.Forms;

namespace Innemodul
{
	///<summary>Klasse for å initialisere grafisk brukergrensesnitt</summary>
	public class clsGUI
	{
		//Private objekt for å kommunisere med Modulen
		private clsSignal InModSignal;					//Felles terminalsignal				
		/// <summary>
		/// These hold the same list objects the module owns, not copies, so edits made in the forms
		/// reach the module.
		/// </summary>
		private SBindingList<Bygning> InModBygninger;				//Bygningene i Modul
		private SBindingList<Bygningselement> InModKonstruksjoner;		//Konstruksjonene i Modul

		///<summary>Konstruktør: tar felles grensesnitt og en bygning</summary>
		public clsGUI(clsSignal RefSignal, SBindingList<Bygning> RefBygninger, SBindingList<Bygningselement> RefKonstruksjoner)
		{
			//Referanser til objekter i Modulen
			InModSignal = RefSignal;						//Felles terminalsignal
			InModBygninger = RefBygninger;					//Bygningene

			//Referansen til konstruksjoner
			InModKonstruksjoner = RefKonstruksjoner;
		}

		//*** Metoder som initierer diverse forms

		///<summary>Åpner skjema med bygninger for å velge bygg og definere situasjoner med 'inngrep'</summary>
		public frmByggTabell InitByggTabell(clsInMod InMod, Situasjon sit, Kilde kld)
		{
			//Her åpnes det aktuelle vinduet
			frmByggTabell f = new frmByggTabell(InModSignal,InMod,sit,kld);
			
			//Kobler forms kontakt med terminal til terminalen
			lock (clsInMod.SignalLock) if (InModSignal != null && InModSignal.InModKonfig.mdiParent != null) f.MdiParent = InModSignal.InModKonfig.mdiParent;
			
			//Binder aktuelt form til Modulens bygninger
			f.bindingSource.DataSource = InModBygninger;

			//Tar ikke hensyn til eventuelle feil ved åpning av form
			try
			{
				// Any exception from Show is swallowed on purpose, and the form is returned even
				// if it never appeared.
				f.Show();
			}
			catch
			{
			}
			return f;
		}

		///<summary>Åpner skjema med detaljer om en bygnings katalogtype</summary>
		public frmByggDetaljer InitByggDetaljer(int currBygg, clsInMod InMod)
		{
			//Her åpnes det aktuelle vinduet
			frmByggDetaljer f = new frmByggDetaljer(InModSignal, InMod, true, true, true);

			//Setter konstruksjonslisten
			f.konstruksjoner = InModKonstruksjoner;

			//"Binder" i forhold til bygningene, info overføres automatisk til GUI
			f.bygningBindingSource.DataSource = InModBygninger[currBygg];

			//Oppdaterer feltene (hentes gjennom 'bygningBindingSource'
			f.OppdaterFelter(clsInMod.UseReducedSpectrum);

			//Viser skjemaet
			f.Show();
			return f;
		}

		///<summary>Åpner skjema for å definere møtepunkter (og resepsjonsretning, evt måling m.m.)</summary>
		public frmByggGrafikk InitByggGrafikk(Bygning b)
		{
			//Her åpnes det aktuelle vinduet
			frmByggGrafikk f = new frmByggGrafikk(InModSignal,b);
			f.Show();
			return f;
		}

		///<summary>Åpner skjema for å definere/redigere utendørs støy for en bygning</summary>
		public frmByggUteStoy InitByggUteStoy(Bygning b)
		{
			//Her åpnes det aktuelle vinduet
			frmByggUteStoy f = new frmByggUteStoy(InModSignal,b);
			f.Show();
			return f;
		}

		///<summary>Åpner skjema for å definere/redigere bruksenheter og rom</summary>
		public frmByggBruksenhetRom InitByggBruksRom(Bygning b)
		{
			//Her åpnes det aktuelle vinduet
			frmByggBruksenhetRom f = new frmByggBruksenhetRom(InModSignal,b, InModKonstruksjoner);
			f.Show();
			return f;
		}

		///<summary>Åpner skjema for å initiere html-rapport og vise denne i et webbrowserskjema</summary>
		public frmRapport InitRapport(string str, int currByggIdx_, Dictionary<string, string> pars)
		{
			//Her åpnes det aktuelle vinduet
			frmRapport f = new frmRapport(str, InModBygninger, currByggIdx_, pars, InModSignal);
			f.Show();
			return f;
		}

		///<summary>Åpner skjema for å vise evt. feil/merknader og initier skjemaet med dette</summary>
		public frmMeldinger InitMeldinger(ConcurrentQueue<CommonUtils.typError> Errors)
		{
			//Her åpnes det aktuelle vinduet
			frmMeldinger f = new frmMeldinger(InModSignal);		//Feilmeldingsvinduet 
			f.Show();
			
			//Oppdaterer feilmeldingsskjemaet med evt. feil som er blitt oppdaget ved innlesing av div.
			foreach (typError err in Errors) f.SetNewInfo(err);
			return f;
		}

		///<summary>Åpner skjema for å vise info om gjennomføring av beregninger i Innemodulen (progresjon) og initier skjemaet med dette</summary>
		public frmProgresjon InitProgresjon(Queue<typProgress> Progresses)
		{
			//Her åpnes det aktuelle vinduet
			frmProgresjon f = new frmProgresjon(InModSignal);		//formet med feil/progresjon 
			f.Show();

			//Oppdaterer skjemaet med diverse progresjon som er registrert
			foreach (typProgress prog in Progresses) f.SetNewInfo(prog);
			return f;
		}
	}		//<-- End class GUI
}
