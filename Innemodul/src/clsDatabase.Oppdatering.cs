/*
 * Loads buildings from the database, changes them in memory, copies the objects back into
 * DataTables and saves those tables. Each public-facing routine follows the same order: read the
 * configuration with HentDBKonfig, connect, fill tables, build Bygning objects, process them, copy
 * them back with UpdateDBTable, then save with UpdateTables. The save runs inside a transaction,
 * except on Access 2003 OleDB. Progress and errors go to the Signal queues under
 * clsInMod.SignalLock, and a FORCESTOP request is checked between buildings.
 * OppdaterLVTilHøyesteFP uses KobleAlleLVTilHøyesteFP to reassign sound paths. OppdaterKoordinater
 * instead reads only the bygning table, fills buildings by hand and passes them through
 * clsImport.FraMatrikkel_DB.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
	public partial class clsDatabase
	{
		/// <summary>
		/// Recalculates every building matched by filter with clsImport.CalcBygninger and writes
		/// each building's sammendrag entries back to the sammendrag and sammendragK tables.
		/// Returns false on any failed step, on FORCESTOP, or on an exception; in each of these
		/// cases a progress message has already been queued.
		/// </summary>
		private static bool OppdaterSammendrag(string filter, clsSignal Signal, string connstr)
		{
			Konfigurasjon minKonfig = null;
			int minDeltypeNr = 0, minNivåNr = 0;
			SBindingList<Bygning> liste = new SBindingList<Bygning>();
			IDbDataAdapter adapter;
			DataSet set = new DataSet();
			Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
			Dictionary<string, dlgGetDBFields> aRegFields = new Dictionary<string, dlgGetDBFields>();
			// Filled by GetAllTables and then shared with UpdateObjects and with every
			// UpdateDBTable call, so the loading step and the write-back step work from the same
			// parent-ID data.
			Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> allparentIDs = new Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>>();
			bool ok = true;
			bool forcestop = false;
			string What = "DB Oppdater Sammendrag*";
			enDBSystem dbtype;
			clsDataIO data = null;
			enDatabredde mode = enDatabredde.Full;
			IDbTransaction transaction = null;


			// Only these two tables reach UpdateTables. Other tables filled by GetAllTables are
			// read here but never saved.
			List<string> tabnames = new List<string>
			{
							"sammendrag", "sammendragK"
			};
		    try
			{
			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Henting av bygninger fra database pågår", -999, TimeSpan.Zero, true));
			}
			// The ok && chain skips every later step once one fails. ConnectToDB is not part of
			// the chain, so it still runs even when HentDBKonfig has failed.
			ok = ok && HentDBKonfig(out minKonfig, out minDeltypeNr, out minNivåNr, Signal, connstr);
			// A failed connection throws, so the catch block is what reports it.
			if (!ConnectToDB(out data, out dbtype, Signal, connstr, -1))
				throw new InvalidOperationException("Oppkobling feilet");

			adapter = data.GetAdapter();
			// forcestop is passed by ref so GetAllTables and UpdateObjects can report a stop
			// request back to this method.
			ok = ok && GetAllTables(data, tables, set, adapter, aRegFields, mode, allparentIDs, filter, false, null, true, What, "Fyller tabeller", Signal, ref forcestop);
			ok = ok && UpdateObjects(liste, tables, minKonfig, mode, allparentIDs, true, What, "Fyller objekter", minDeltypeNr, minNivåNr, Signal, ref forcestop);
			ok = ok && clsImport.CalcBygninger(liste, What, mode, true, Signal);
			// Only failures and aborts are reported here. A successful load queues no message of
			// its own.
			lock (clsInMod.SignalLock)
			{
				if (forcestop)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Henting av bygninger avbrutt", 0, TimeSpan.Zero, false));
				else if (!ok)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Henting av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
			}

			if (ok)
			{
			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Oppdaterer tabeller med data fra objekter", -999, TimeSpan.Zero, true));
			}
			// Stops between buildings on FORCESTOP. The break inside the lock leaves the outer for
			// loop, because lock is not a loop.
			for (int x = 0; x<liste.Count; ++x)
			{
				lock (clsInMod.SignalLock)
				{
					if (Signal.StoppIO.stoppSignal == enuStoppSignal.FORCESTOP)
					{
						forcestop = true;
						ok = false;
						break;
					}
				}

				// y is the entry's position within this building's sammendrag list, and it is
				// passed on to UpdateDBTable.
				for (int y = 0; y<liste[x].sammendrag.Count; ++y)
				{
					if (!liste[x].sammendrag[y].UpdateDBTable(y, tables, allparentIDs, mode, Signal.ErrorQueue))
					{
						ok = false;
						break;
					}
				}
				// Carries the inner loop's break out to the outer loop, so no further buildings
				// are written after the first failure.
				if (!ok)
					break;
			}
			}

			// On Access 2003 OleDB no transaction is started, and UpdateTables receives null.
			if (ok && dbtype != enDBSystem.Access_2003_OleDB)
				transaction = data.conn.BeginTransaction();

			ok = ok && UpdateTables(data, tabnames, tables, set, adapter, transaction, aRegFields, mode, true, What, "Oppdaterer databasetabell", Signal, ref forcestop);

			if (dbtype != enDBSystem.Access_2003_OleDB)
			{
				if (ok)
					transaction.Commit();
				else
					transaction?.Rollback();
			}

			lock (clsInMod.SignalLock)
			{
				if (forcestop)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av Sammendrag* avbrutt", 0, TimeSpan.Zero, false));
				else if (!ok)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av Sammendrag* avbrutt pga feil", 0, TimeSpan.Zero, false));
			}
			}
			catch (Exception ex)
			{
				// A failure of the rollback itself is swallowed, so the original exception is the
				// one that gets reported.
				try
				{
					transaction?.Rollback();
				}
				catch { }

				lock (clsInMod.SignalLock)
				{
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av Sammendrag* avbrutt pga feil", 0, TimeSpan.Zero, false));
					CU.SetError(Signal.ErrorQueue, ex, "Feil ved oppdatering av Sammendrag*", ModName);

				}
				ok = false;
			}
			finally
			{
				// Runs on every path. data stays null if an exception is thrown before ConnectToDB
				// assigns it.
				data?.CloseConnection(null);
				transaction?.Dispose();
				set?.Clear();
				set?.Dispose();
			}

			return ok;
		}

		/// <summary>
		/// Follows the same pipeline as OppdaterSammendrag, but before the recalculation it moves
		/// sound paths to the loudest matching facade point. It then writes whole Bygning objects
		/// back and saves the tables listed in taborder.
		/// </summary>
		private static bool OppdaterLVTilHøyesteFP(string filter, clsSignal Signal, string connstr)
		{
			Konfigurasjon minKonfig = null;
			int minDeltypeNr = 0, minNivåNr = 0;
			SBindingList<Bygning> liste = new SBindingList<Bygning>();
			IDbDataAdapter adapter;
			DataSet set = new DataSet();
			Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
			Dictionary<string, dlgGetDBFields> aRegFields = new Dictionary<string, dlgGetDBFields>();
			Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> allparentIDs = new Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>>();
			bool ok = true;
			bool forcestop = false;
			string What = "DB Oppdater Lydveger";
			enDBSystem dbtype;
			clsDataIO data = null;
			enDatabredde mode = enDatabredde.Full;
			IDbTransaction transaction = null;

			try
			{
			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Henting av bygninger fra database pågår", -999, TimeSpan.Zero, true));
			}
			ok = ok && HentDBKonfig(out minKonfig, out minDeltypeNr, out minNivåNr, Signal, connstr);
			if (!ConnectToDB(out data, out dbtype, Signal, connstr, -1))
				throw new InvalidOperationException("Oppkobling feilet");

			adapter = data.GetAdapter();
			ok = ok && GetAllTables(data, tables, set, adapter, aRegFields, mode, allparentIDs, filter, false, null, true, What, "Fyller tabeller", Signal, ref forcestop);
			ok = ok && UpdateObjects(liste, tables, minKonfig, mode, allparentIDs, true, What, "Fyller objekter", minDeltypeNr, minNivåNr, Signal, ref forcestop);
			// Links are reassigned before CalcBygninger, so the recalculation works with the new
			// facade points.
			ok = ok && KobleAlleLVTilHøyesteFP(liste, What, Signal);
			ok = ok && clsImport.CalcBygninger(liste, What, mode, true, Signal);
			lock (clsInMod.SignalLock)
			{
				if (forcestop)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Henting av bygninger avbrutt", 0, TimeSpan.Zero, false));
				else if (!ok)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Henting av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
			}

			if (ok)
			{
			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Oppdaterer tabeller med data fra objekter", -999, TimeSpan.Zero, true));
			}
			for (int x = 0; x<liste.Count; ++x)
			{
				lock (clsInMod.SignalLock)
				{
					if (Signal.StoppIO.stoppSignal == enuStoppSignal.FORCESTOP)
					{
						forcestop = true;
						ok = false;
						break;
					}
				}

				// Restores the change user and change date read from the database, so the rows
				// written back carry those values rather than the objects' current ones.
				liste[x].endretAv = liste[x].originalDBAv;
				liste[x].endretDen = liste[x].originalDBDato;

				// x is the building's position in liste.
				if (!liste[x].UpdateDBTable(x, tables, allparentIDs, mode, Signal.ErrorQueue))
				{
					ok = false;
					break;
				}
			}
			}

			if (ok && dbtype != enDBSystem.Access_2003_OleDB)
				transaction = data.conn.BeginTransaction();

			ok = ok && UpdateTables(data, taborder, tables, set, adapter, transaction, aRegFields, mode, true, What, "Oppdaterer databasetabell", Signal, ref forcestop);

			if (dbtype != enDBSystem.Access_2003_OleDB)
			{
				if (ok)
					transaction.Commit();
				else
					transaction?.Rollback();
			}

			lock (clsInMod.SignalLock)
			{
				if (forcestop)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av Lydveger avbrutt", 0, TimeSpan.Zero, false));
				else if (!ok)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av Lydveger avbrutt pga feil", 0, TimeSpan.Zero, false));
			}
			}
			catch (Exception ex)
			{
				try
				{
					transaction?.Rollback();
				}
				catch { }

				lock (clsInMod.SignalLock)
				{
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av Lydveger avbrutt pga feil", 0, TimeSpan.Zero, false));
					CU.SetError(Signal.ErrorQueue, ex, "Feil ved oppdatering av Lydveger", ModName);

				}
				ok = false;
			}
			finally
			{
				data?.CloseConnection(null);
				transaction?.Dispose();
				set?.Clear();
				set?.Dispose();
			}

			return ok;
		}

		/// <summary>
		/// For each indoor noise entry in every room situation, finds among the building's facade
		/// points with the same kilde the one whose outdoor situation with the same situasjon has
		/// the highest LEQ level. It then points all of that entry's lydveger at this facade point.
		/// Returns false after the first exception, leaving buildings that were already processed
		/// changed.
		/// </summary>
		private static bool KobleAlleLVTilHøyesteFP(SBindingList<Bygning> liste, string What, clsSignal signal)
		{
			bool ok = true;
			try
			{
				foreach (Bygning bygg in liste)
				{
					try
					{
						// The flag is held for the whole building, and the finally block clears it
						// even when an exception escapes to the outer catch.
						bygg._isUpdating = true;
						foreach (Bruksenhet bolig in bygg.bruksenheter)
						{
							foreach (Rom rom in bolig.rom)
							{
								foreach (Romsituasjon situa in rom.romsituasjoner)
								{
									foreach (StøyInne støy in situa.innestøy)
									{
										Fasadepunkt høyestFP = null;
										// Starting at double.MinValue lets any LEQ level win the
										// first comparison. Because the test is a strict >, ties
										// keep the earlier point: with two points both at 55, the
										// first one in bygg.fasadepunkt stays chosen.
										double høysteVerdi = double.MinValue;
										foreach (Fasadepunkt ppp in bygg.fasadepunkt)
										{
											if (ppp.kilde == støy.kilde)
											{
												// All outdoor situations of the point are scanned,
												// so a point's best matching level is the one
												// compared.
												foreach (Utesituasjon uttsit in ppp.utesituasjoner)
												{
													if (uttsit.situasjon == situa.situasjon)
													{
														// Situations without a LEQ level return null and are
														// skipped.
														Støynivå nivå = uttsit.utestøy.FinnNivå("LEQ");
														if (nivå != null && nivå.verdi > høysteVerdi)
														{
															høyestFP = ppp;
															høysteVerdi = nivå.verdi;
														}
													}
												}
											}
										}
										// If no facade point matched both kilde and situasjon, the
										// entry's sound paths keep their current facade point.
										if (høyestFP != null)
										{
											foreach (Lydveg veg in støy.lydveger)
											{
												veg.fasadepunkt = høyestFP;
											}
										}
									}
								}
							}
						}
					}
					finally
					{
						bygg._isUpdating = false;
					}
				}
			}
			catch (Exception ex)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(signal.ErrorQueue, ex, "Feil ved oppdatering av lydveger", ModName);
					signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av lydveger avbrutt pga feil", 0, TimeSpan.Zero, false));
				}
				ok = false;
			}


			return ok;
		}

		/// <summary>
		/// Loads the bygning table in Liste width and copies each row into a new Bygning by hand.
		/// It then passes the buildings to clsImport.FraMatrikkel_DB and writes them back to the
		/// bygning table only.
		/// </summary>
		private static bool OppdaterKoordinater(string filter, clsSignal Signal, string connstr)
		{
			Konfigurasjon minKonfig = null;
			int minDeltypeNr = 0, minNivåNr = 0;
			double posE;
			double posN;
			string s;
			int i;
			long lng;
			DateTime dt;
			SBindingList<Bygning> liste = new SBindingList<Bygning>();
			IDbDataAdapter adapter;
			DataSet set = new DataSet();
			DataTable table;
			DataRow row;
			Bygning bygg;
			Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
			Dictionary<string, dlgGetDBFields> aRegFields = new Dictionary<string, dlgGetDBFields>();
			Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> allparentIDs = new Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>>();
			bool ok = true;
			bool forcestop = false;
			string What = "DB Oppdater koordinater for Bygning";
			enDBSystem dbtype;
			clsDataIO data = null;
			enDatabredde mode = enDatabredde.Liste;
			IDbTransaction transaction = null;

			List<string> tabnames = new List<string>
			{
							"bygning"
			};
			try
			{
			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Henting av bygninger fra database pågår", -999, TimeSpan.Zero, true));
			}
			ok = ok && HentDBKonfig(out minKonfig, out minDeltypeNr, out minNivåNr, Signal, connstr);
			if (!ConnectToDB(out data, out dbtype, Signal, connstr, -1))
				throw new InvalidOperationException("Oppkobling feilet");

			adapter = data.GetAdapter();

			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Fyller tabeller (Bygning)", -999, TimeSpan.Zero, true));
				// A stop request made before loading sets ok to false, so GetTable and everything
				// after it in the ok chain are skipped.
				if (Signal.StoppIO.stoppSignal == enuStoppSignal.FORCESTOP)
				{
					forcestop = true;
					ok = false;
				}
			}
			ok = ok && Bygning.GetTable(data, mode, filter, false, null, tables, aRegFields, allparentIDs, set, adapter, Signal.ErrorQueue);

			if (ok)
			{
				table = tables["bygning"];

				int linjer = table.Rows.Count;
				// plot is the step between progress messages. The percentage is x/linjer*100; for
				// example, row 50 of 200 gives 25.
				int plot = CU.CalcNDiff(linjer, 5, 20);
				for (int x = 0; x<linjer; ++x)
				{
					lock (clsInMod.SignalLock)
					{
						if (Signal.StoppIO.stoppSignal == enuStoppSignal.FORCESTOP)
						{
							forcestop = true;
							ok = false;
							break;
						}
					}
					if (x%plot == 0)
					{
						lock (clsInMod.SignalLock)
						{
							Signal.MsgQueue.Enqueue(new typProgress(What, "Fyller objekter", ((float) (x))/((float) (linjer))*100f, TimeSpan.Zero, true));
						}
					}

					// Each building is created with the configuration and the user from
					// Signal.InModKonfig, and it is added to liste before its fields are filled.
					bygg = new Bygning(minKonfig, Signal.InModKonfig.oppsett.bruker);
					liste.Add(bygg);
					row = table.Rows[x];
					try
					{
						bygg._isUpdating = true;

							// Each target is reset before its TabCol2 call, so if the helper
							// leaves the ref argument unchanged, a value from the previous row
							// cannot carry over.
							s = "";
							TabCol2Str(row, "adresse", ref s);
							bygg.adresse = s.Trim();
							i = 0;
							TabCol2Int(row, "antallEtasjer", ref i);
							bygg.antallEtasjer = i;
							s = "";
							TabCol2Str(row, "beskrivelse", ref s);
							bygg.beskrivelse = s.Trim();
							i = 0;
							TabCol2Int(row, "bruksnummer", ref i);
							bygg.bruksnummer = i;
							lng = 0;
							// The id column is stored as bygningsnummer.
							TabCol2Lng(row, "id", ref lng);
							bygg.bygningsnummer = lng;
							i = 0;
							TabCol2Int(row, "bygningstype", ref i);
							bygg.bygningstype = i;
							s = "";
							TabCol2Str(row, "endretAv", ref s);
							bygg.endretAv = s.Trim();
							dt = DateTime.MinValue;
							TabCol2DT(row, "endretDen", ref dt);
							bygg.endretDen = dt;
							i = 0;
							TabCol2Int(row, "fasadedetaljeringsniva", ref i);
							bygg.detaljeringsnivå = i;
							i = 0;
							TabCol2Int(row, "gardsnummer", ref i);
							bygg.gårdsnummer = i;
							s = "";
							TabCol2Str(row, "kommentarer", ref s);
							bygg.kommentarer = s.Trim();
							i = 0;
							TabCol2Int(row, "kommune", ref i);
							bygg.kommune = i;
							posE = 0;
							TabCol2Dbl(row, "posE", ref posE);
							bygg.posisjonE = posE;
							posN = 0;
							TabCol2Dbl(row, "posN", ref posN);
							bygg.posisjonN = posN;

							// The source of the date column depends on the configuration. For
							// example, with minDeltypeNr 1 and minNivåNr 0, datoForBygning comes
							// from tattIBrukDato and kodeForHistorikk is empty. Unlike the other
							// strings, kodeForHistorikk is stored untrimmed.
							if (minDeltypeNr > 1 || minNivåNr > 0)
							{
								dt = DateTime.MinValue;
								TabCol2DT(row, "datoForBygning", ref dt);
								bygg.datoForBygning = dt;
								s = "";
								TabCol2Str(row, "kodeForHistorikk", ref s);
								bygg.kodeForHistorikk = s;
							}
							else
							{
								dt = DateTime.MinValue;
								TabCol2DT(row, "tattIBrukDato", ref dt);
								bygg.datoForBygning = dt;
								bygg.kodeForHistorikk = "";
							}
					}
					finally
					{
						bygg._isUpdating = false;
					}
					// Called once the row has been copied and _isUpdating has been cleared.
					bygg.SetDBInfo();
				}
			}

			// Queues only the abort messages. The method does not return here, and the next steps
			// are skipped through ok.
			lock(clsInMod.SignalLock)
			{
				if (forcestop)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Henting av bygninger avbrutt", 0, TimeSpan.Zero, false));
				else if (!ok)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Henting av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
			}

			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Oppdaterer bygninger med koordinater fra matrikkel", -999, TimeSpan.Zero, true));
			}
			// Skipped when loading failed or was stopped.
			ok = ok && clsImport.FraMatrikkel_DB(liste, Signal, 0, false, false, true);

			if (ok)
			{
			lock(clsInMod.SignalLock)
			{
				Signal.MsgQueue.Enqueue(new typProgress(What, "Oppdaterer tabeller med data fra objekter", -999, TimeSpan.Zero, true));
			}
			for (int x = 0; x<liste.Count; ++x)
			{
				lock (clsInMod.SignalLock)
				{
					if (Signal.StoppIO.stoppSignal == enuStoppSignal.FORCESTOP)
					{
						forcestop = true;
						ok = false;
						break;
					}
				}

				// Empties each building's sammendrag list before UpdateDBTable, and resets the
				// change stamps to the values read from the database.
				liste[x].sammendrag.Clear();
				liste[x].endretAv = liste[x].originalDBAv;
				liste[x].endretDen = liste[x].originalDBDato;

				if (!liste[x].UpdateDBTable(x, tables, allparentIDs, mode, Signal.ErrorQueue))
				{
					ok = false;
					break;
				}
			}
			}

			if (ok && dbtype != enDBSystem.Access_2003_OleDB)
				transaction = data.conn.BeginTransaction();

			// Only the bygning table is saved, so other tables are left untouched.
			ok = ok && UpdateTables(data, tabnames, tables, set, adapter, transaction, aRegFields, mode, true, What, "Oppdaterer databasetabell", Signal, ref forcestop);

			if (dbtype != enDBSystem.Access_2003_OleDB)
			{
				if (ok)
					transaction.Commit();
				else
					transaction?.Rollback();
			}

			lock (clsInMod.SignalLock)
			{
				if (forcestop)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av koordinater for Bygning avbrutt", 0, TimeSpan.Zero, false));
				else if (!ok)
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av koordinater for Bygning avbrutt pga feil", 0, TimeSpan.Zero, false));
			}
			}
			catch (Exception ex)
			{
				try
				{
					transaction?.Rollback();
				}
				catch { }

				lock (clsInMod.SignalLock)
				{
					Signal.MsgQueue.Enqueue(new typProgress(What, $"Oppdatering av koordinater for Bygning avbrutt pga feil", 0, TimeSpan.Zero, false));
					CU.SetError(Signal.ErrorQueue, ex, "Feil ved oppdatering av koordinater for Bygning", ModName);

				}
				ok = false;
			}
			finally
			{
				data?.CloseConnection(null);
				transaction?.Dispose();
				set?.Clear();
				set?.Dispose();
			}

			return ok;
		}
	}
}
