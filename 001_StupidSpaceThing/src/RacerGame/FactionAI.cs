/*
 * Abstract AI faction that keeps three drive weights (attack, defense and economy) and a per-color
 * anger score. The weights creep up on every think, with economy growing only while Credits is
 * below 10000, and they jump in DamageReport and Dead when another color hits or kills this
 * faction's entities. realAI turns the weights into hive production orders, and simpleAI follows
 * fixed rules. Green runs realAI before base.think, so each choice uses the weights from before
 * that frame's increments.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using StupidSpaceThing;

namespace RacerGame
{
	abstract class FactionAI : Faction
	{
		/// <summary>
		/// Per-think increments. Example: 1000 thinks add 0.1 attack, 0.2 defense and up to 0.4
		/// economy.
		/// </summary>
		protected float attackModifier = 0.0001f;
		protected float defenseModifier = 0.0002f;
		protected float economyModifier = 0.0004f;
		protected float attack;
		protected float defense;
		/// <summary>
		/// Economy starts at 1 while the others start at 0, so the first realAI choice is a data
		/// train, which leaves economy at 0.7.
		/// </summary>
		protected float economy = 1;

		public float Attack
		{
			get { return attack; }
		}

		public float Defense
		{
			get { return defense; }
		}

		public float Economy
		{
			get { return economy; }
		}

		protected Dictionary<FactionColor, float> anger = new Dictionary<FactionColor, float>();

		protected FactionAI()
		{
			init();
		}

		protected FactionAI(FactionColor color, Vector3 hivePosition) 
			: base(color, hivePosition)
		{
			init();
		}

		/// <summary>
		/// Seeds all four colors so the += in DamageReport and Dead finds an existing key; None
		/// gets no entry.
		/// </summary>
		void init()
		{
			anger[FactionColor.Red] = 0;
			anger[FactionColor.Blue] = 0;
			anger[FactionColor.Yellow] = 0;
			anger[FactionColor.Green] = 0;
		}

		protected override void think()
		{
			attack += attackModifier;
			defense += defenseModifier;
			if (Credits < 10000)
				economy += economyModifier;
		}

		public override void DamageReport(FactionEntity target, FactionEntity attacker, float damage)
		{
			// Ignores unaffiliated attackers. Example: 500 damage to a structure adds 0.05 anger
			// and 0.5 defense, and to a unit 0.05 attack.
			if (attacker.Faction.FactionColor != FactionColor.None)
			{
				anger[attacker.Faction.FactionColor] += 0.0001f * damage;

				if (target is Structure)
					defense += 0.001f * damage;
				else if (target is Unit)
					attack += 0.0001f * damage;
			}
		}

		public override void Dead(FactionEntity target, FactionEntity attacker)
		{
			// Checks against the static None instance rather than the color.
			if (attacker.Faction == Faction.None)
				return;

			anger[attacker.Faction.FactionColor] += 0.01f;

			if (target is Structure)
				defense += 0.3f;
			else if (target is Unit)
				attack += 0.1f;
		}

		/// <summary>
		/// Chooses the largest of attack, defense and economy, ties going to attack then defense,
		/// and, when the credits pay for it, builds it and spends part of that weight. Example: attack 0.3, defense 0.2, economy 0.1 yields a
		/// Scorpion and attack 0.1.
		/// </summary>
		protected void realAI()
		{
			// Holds off while more than one order is queued at the hive.
			if (Hive.Queued > 1)
				return;

			if (attack >= economy && attack >= defense)
			{
				//Attack Stuff
				if (Credits < Scorpion._ProductionCost)
					return;
				Hive.Produce(new Scorpion(Vector3.Zero));
				attack -= 0.2f;
				if (attack < 0)
					attack = 0;
			}
			else if (defense >= economy)
			{
				// Defend Base
				if (Credits < Turret._ProductionCost)
					return;
				// Picks a free cell within 15 of the hive and turns its cell indices into world X
				// and Z by multiplying by CellSize, with Y at 0.
				Map.Cell turretCell = RacerGame.CurMap.GetFreeCell(Hive.Position, 15);
				hive.Produce(new Turret(new Vector3(
					turretCell.X * RacerGame.CurMap.CellSize,
					0,
					turretCell.Z * RacerGame.CurMap.CellSize)));
				defense -= 0.5f;
				if (defense < 0)
					defense = 0;
			}
			else
			{
				// Build Data Train
				if (Credits < DataTrain._ProductionCost)
					return;
				hive.Produce(new DataTrain(Vector3.Zero));
				economy -= 0.3f;
				if (economy < 0)
					economy = 0;
			}
		}
		/// <summary>
		/// One call can queue a train, a turret and a scorpion, each gated on Credits on its own.
		/// </summary>
		protected void simpleAI()
		{
			if (Hive.Queued > 2)
				return;
			// Data trains stop at 10.
			if (Credits >= DataTrain._ProductionCost && Credits > 0 && DataTrains.Count < 10)
				hive.Produce(new DataTrain(Vector3.Zero));
			if (Credits >= Turret._ProductionCost)
			{
				Vector3 dest = hive.Position;
				foreach (Faction enemy in Factions)
				{
					if (enemy != None)
						foreach (FactionEntity unit in enemy.FactionEntities)
						{
							if (unit.Target == Hive)
								dest = unit.Position;
							if (dest == hive.Position)
								dest = unit.Position;
						}

				}
				Map.Cell turretCell = RacerGame.CurMap.GetFreeCell(Hive.Position, 15);
				hive.Produce(new Turret(new Vector3(
					turretCell.X * RacerGame.CurMap.CellSize,
					0,
					turretCell.Z * RacerGame.CurMap.CellSize)));
			}
			
			if (Credits >= Scorpion._ProductionCost && Credits > 500)
				Hive.Produce(new Scorpion(Vector3.Zero));
		}
	}

	class Green : FactionAI
	{
		public Green(Vector3 hivePosition) : base(FactionColor.Green, hivePosition) { }


		/// <summary>
		/// realAI runs before base.think applies this frame's increments.
		/// </summary>
		protected override void think()
		{
			realAI();
			
			base.think();
		}
	}

}
