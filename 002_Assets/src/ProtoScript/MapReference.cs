namespace proto
{
    /// <summary>
    /// The client's own part of the generated MapReference (Proto.References.cs): the maps that
    /// GlobalConfig.AnalyzeBin singles out, and the map kinds read from map_type (see MapType).
    /// </summary>
    public partial class MapReference
    {
        /// <summary>The main town (map_type NormalTown); set by GlobalConfig.AnalyzeBin.</summary>
        public static MapReference MainTown;

        /// <summary>The arena map (map_type Areana); set by GlobalConfig.AnalyzeBin.</summary>
        public static MapReference AreanMap;

        /// <summary>Normal and elite maps of the story line (they open the next map, give stars).</summary>
        public bool IsStoryLineMap()
        {
            return map_type == MapType.Normal || map_type == MapType.Elite;
        }

        public bool IsChallenge()
        {
            return map_type == MapType.Challenge;
        }

        public bool IsAdventure()
        {
            return map_type == MapType.Adventure;
        }

        public bool IsAbysm()
        {
            return map_type == MapType.Abysm;
        }

        public bool IsArena()
        {
            return map_type == MapType.Areana;
        }

        public bool IsColosseum()
        {
            return map_type == MapType.Colosseum;
        }

        public bool IsStrongestKing()
        {
            return map_type == MapType.StrongestKing;
        }

        public bool IsFogForest()
        {
            return map_type == MapType.FogForest;
        }

        public bool IsGoldMap()
        {
            return map_type == MapType.Gold;
        }

        /// <summary>The scripted scenario battle (dialogues instead of a result screen).</summary>
        public bool IsScenarioMap()
        {
            return map_type == MapType.Scenario;
        }

        /// <summary>Fought against another player over the PvP server (colosseum, strongest king).</summary>
        public bool IsOnlinePVP()
        {
            return IsColosseum() || IsStrongestKing();
        }

        /// <summary>
        /// The map's monster team (MapMonsterReference monster_1): one role per filled position,
        /// at battle index position - 1.
        /// </summary>
        public Team GetTeamOfDungeon()
        {
            Team team = new Team();
            MapMonsterReference monsters = GlobalConfig.GetMapMonsterReference(monster_1);
            if (monsters == null)
            {
                return team;
            }
            int[] positions = { monsters.pos1, monsters.pos2, monsters.pos3, monsters.pos4, monsters.pos5 };
            for (int i = 0; i < positions.Length; i++)
            {
                RoleReference reference = positions[i] != 0 ? GlobalConfig.GetRoleReference(positions[i]) : null;
                if (reference == null)
                {
                    continue;
                }
                ClientRole role = new ClientRole();
                role.ReadFromReference(reference);
                role.BattleIndex = i;
                team.AddRole(i, role);
            }
            return team;
        }
    }
}
