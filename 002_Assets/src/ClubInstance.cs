/*
 * Describes one league club and keeps a static registry of them. CreateClubs reads CSV rows into
 * ClubInstance objects keyed by ClubName. It gives each one a randomly rolled TeamMatchState
 * shaped by its trainer kind and power range, and also stores Calchester_Assembled's instance in
 * Calc. Per-club art and tuning live apart and are reached through GetConfig.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace FootballDrama
{
	// Represents a Club
	public class ClubInstance
	{
		// The ID is an enumeration that represents all the names
		public enum ClubName: int {
			Calchester_Assembled = 0,
			Barcina_Carthaginiensis = 1,	
			Chickens_from_the_Galaxy = 2,
			Pediludium_Senectutis = 3,
			FC_Bollywood = 4,
			Paris_Ta_Gueule_PTG = 5,
			London_Pensioners = 6,
			Blunted_Weapons = 7,
			Abu_Dhabi_Reserve = 8,
			Volscinone_FC = 9,
		}
		
		public ClubName ID;
		
		// In general these are read from clubs.csv
		
		public string DisplayName;
		public string Code;
		public string CommentaryName;
		public string Nickname;
		
		public string Town; // (e.g. Birmingham)

		public string Stadium;
		
		public string Trainer;
		public enum TrainerKind {TECHNICAL, KARMATIC, CHAOTIC}
		public TrainerKind TrainerCharacter;

		public string President;
		public string SupportersNick;

		public Color DarkColor = new Color();
		
		public string ReferenceTactics;

		public OL.TT.FinNum MinPower;
		public OL.TT.FinNum MaxPower;

		public TeamMatchState MatchStatePersistent;

		/// <summary>
		/// Unlike the private constructor, this one leaves the object out of ClubInstances and
		/// Calc.
		/// </summary>
		public ClubInstance()
		{
		}

		/// <summary>
		/// Registers itself under id, replacing any earlier club with the same id. ClubInstances
		/// must already be assigned, since this class never creates it.
		/// </summary>
		private ClubInstance(ClubName id)
		{
			ID = id; 
			ClubInstances[ID] = this;
			
			if (id == ClubName.Calchester_Assembled) {
				Calc = this;
			}
		}

		//--

		public static Dictionary<ClubName, ClubInstance> ClubInstances; 

		/// <summary>
		/// Points at the Calchester_Assembled instance most recently built by the private
		/// constructor.
		/// </summary>
		public static ClubInstance Calc;
		
		public static bool ClubInstancesSetupped = false;

		public List<CardType> CardsForHome = new List<CardType>();
		public List<CardType> CardsForAway = new List<CardType>();

		public static void CreateClubs(string csv)
		{
			// All fifteen fields are read before any check, so each row needs at least that many,
			// in this order.
			var parsed = OL.TT.ParseCSV(csv);
			
			foreach (var line in parsed)
			{
				int k = 0;
				string _ID = line[k];
				string _DisplayName = line[++k];
				string _Code = line[++k];
				
				string _CommentaryName = line[++k];
				string _Town = line[++k];
				string _Stadium = line[++k];
				
				string _Nickname = line[++k];
				string _SupportersNick = line[++k];
				
				string _Trainer = line[++k];
				string _TrainerCharacter = line[++k];
				string _President = line[++k];
				
				string _MinPower = line[++k];
				string _MaxPower = line[++k];
				
				string _cardsForHome = line[++k];
				string _cardsForAway = line[++k];
				

				// Rows with a blank ID, display name or town are skipped, as are IDs that
				// Enum.Parse rejects; Enum.Parse also accepts a numeric ID.
				if (!OL.TT.IsNullOrWhitespace(_ID) && !OL.TT.IsNullOrWhitespace(_DisplayName) && !OL.TT.IsNullOrWhitespace(_Town))
				{
					ClubName id;
					
					try
					{
						id = (ClubName)Enum.Parse(typeof(ClubName), _ID);
					}
					catch (Exception)
					{
						continue;
					}
					
					var newClub = new ClubInstance(id);
					newClub.DisplayName = _DisplayName;
					newClub.Code = _Code;
					newClub.CommentaryName = _CommentaryName;
					newClub.Town = _Town;
					newClub.Stadium = _Stadium;
					newClub.Nickname = _Nickname;
					newClub.SupportersNick = _SupportersNick;
					newClub.Trainer = _Trainer;
					// This is an ordinal: 0 is TECHNICAL, 1 KARMATIC, 2 CHAOTIC. A non-numeric
					// value throws and ends the loop, as do non-numeric power columns.
					newClub.TrainerCharacter = (TrainerKind) int.Parse(_TrainerCharacter);
					newClub.President = _President;
					newClub.MinPower = (OL.TT.FinNum) int.Parse(_MinPower);
					newClub.MaxPower = (OL.TT.FinNum) int.Parse(_MaxPower);

					if (!String.IsNullOrEmpty(_cardsForHome))
					{
						// Card names are split on commas without trimming, and each is looked up
						// in CardType.CardTypes.
						var arrCards = _cardsForHome.Split(',');

						foreach (var cardName in arrCards)
						{
							newClub.CardsForHome.Add(CardType.CardTypes[cardName]);
						}
					}
					
					if (!String.IsNullOrEmpty(_cardsForAway))
					{
						var arrCards = _cardsForAway.Split(',');

						foreach (var cardName in arrCards)
						{
							newClub.CardsForAway.Add(CardType.CardTypes[cardName]);
						}
					}
					
					
					// Each stat is raised to at least 1. AthleticCondition is 1 to 3 because Range
					// excludes its int maximum, Goalkeeping is always 2, and Midfield and Defense
					// start at One.
					var state = new TeamMatchState()
					{
						AthleticCondition = UnityEngine.Random.Range(1, 4),
						Karma = Math.Max((int)OL.TT.RandomPosFinNum(), 1),
						Chaos = Math.Max((int)OL.TT.RandomFinNum(), 1),
						PassingSkill = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
						TechnicalSkill = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
						TacticalSkill = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
						Stamina = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomPosFinNum(), 1),
						Aerial = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
						Attack = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
						Midfield = OL.TT.FinNum.One,
						Defense = OL.TT.FinNum.One,
						Goalkeeping = (OL.TT.FinNum) Math.Max(2, 1),
						FreeKickPenalty = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomPosFinNum(), 1),
						TeamHarmony = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
						Robustness = (OL.TT.FinNum) Math.Max((int)OL.TT.RandomFinNum(), 1),
					};
					
					if (newClub.TrainerCharacter == ClubInstance.TrainerKind.TECHNICAL)
					{
						state.Midfield = OL.TT.IncreaseFinNum(state.Midfield);
						state.TechnicalSkill = OL.TT.IncreaseFinNum(state.TechnicalSkill);
						state.TacticalSkill = OL.TT.IncreaseFinNum(state.TacticalSkill);
					}
					else if (newClub.TrainerCharacter == ClubInstance.TrainerKind.KARMATIC)
					{
						state.Karma += 2;
						state.Midfield = OL.TT.IncreaseFinNum(state.Midfield);
						state.TeamHarmony = OL.TT.IncreaseFinNum(state.TeamHarmony);
					}
					else if (newClub.TrainerCharacter == ClubInstance.TrainerKind.CHAOTIC)
					{
						state.Chaos += 2;
						state.Attack = OL.TT.IncreaseFinNum(state.Attack);
						state.Aerial = OL.TT.IncreaseFinNum(state.Aerial);
					}

					// Runs after the trainer bonus, so Calchester's Karma and Chaos end at 2
					// whatever its trainer.
					if (id == ClubName.Calchester_Assembled)
					{
						state.Karma = 2;
						state.Chaos = 2;
					}
					
					// This represents the power of the team
					int power = UnityEngine.Random.Range((int)newClub.MinPower, (int)newClub.MaxPower + 1);
					
					// power spans MinPower to MaxPower inclusive, so 1 and 3 give 1, 2 or 3. A
					// power of 2 raises Defense, Midfield and FreeKickPenalty, 3 also raises
					// Attack and Aerial, and other values change nothing.
					switch (power)
					{
						case 2:
							state.Defense = OL.TT.IncreaseFinNum(state.Defense);
							state.Midfield = OL.TT.IncreaseFinNum(state.Midfield);
							state.FreeKickPenalty = OL.TT.IncreaseFinNum(state.FreeKickPenalty);
							break;
						case 3:
							state.Defense = OL.TT.IncreaseFinNum(state.Defense);
							state.Midfield = OL.TT.IncreaseFinNum(state.Midfield);
							state.FreeKickPenalty = OL.TT.IncreaseFinNum(state.FreeKickPenalty);
							state.Attack = OL.TT.IncreaseFinNum(state.Attack);
							state.Aerial = OL.TT.IncreaseFinNum(state.Aerial);
							break;
					}
					
					newClub.MatchStatePersistent = state;
					
					ClubInstances[id] = newClub;
				}
			}
		}

		/// <summary>
		/// Throws from ClubInstancesConfig.Get when there is no entry for this ID.
		/// </summary>
		public ClubInstanceConfig GetConfig()
		{
			return FVManager.I().InstancesConfig.Get(this.ID);
		}

		public String GetLocation()
		{
			// Stadium S and town T give "S (T)"; a blank stadium gives the town alone.
			if (!OL.TT.IsNullOrWhitespace(Stadium))
			{
				return Stadium + " (" + Town + ")";
			}

			return Town;
		}
	}
}
