/*
 * Balance formulas for damage, upgrade costs, enemy HP and gold, and player HP. All of them read
 * tuning values from App.num by fixed key names, so a missing key throws KeyNotFoundException. For
 * ids, 0 routes to the player-HP formulas; 1 routes to GetTapDamage for damage and to
 * CostMainChara for cost. Enemy values use a floor-based level with two ranges split at a border
 * floor, add a random spread, and on floors that are multiples of a divisor apply a pattern
 * multiplier through GetBossHP or GetBossGold.
 */
using System;
using UnityEngine;

namespace VelriNex
{
    public static class Calc
    {
        public static float[] costInitMainChara;
        /// <summary>
        /// scale·level·growth^level + base. With scale 1, growth 1.1 and level 2, this gives 2·1.21
        /// = 2.42 plus base.
        /// </summary>
        public static double GetTapDamage(long level)
        {
            return
                App.num["tap_damage_scale"] * level * Math.Pow(App.num["tap_damage_growth"], level) + App.num["tap_damage_base"];
        }
        public static double GetCharaDamage(long id, long level, double init)
        {
            if(id == 0)
            {
                // Mainキャラクターの場合
                return GetPlayerHP(level);
            }
            if (id == 1)
            {
                // touchの場合
                return GetTapDamage(level);
            }
            // up2 is B^level − 1, which is 0 at level 0, so damage there falls back to
            // chara_damage_base.
            double up = init * Math.Pow(App.num["chara_damage_growthA"], level - 1);
            double up2 = Math.Pow(App.num["chara_damage_growthB"], level) - 1;
            double down = 0;
            // Up to the border id, the base of the power shrinks with id. Above it, the base is
            // frozen at the border value while the exponent keeps rising with id.
            if (id <= App.num["chara_damage_border_id"])
            {
                down = Math.Pow(App.num["chara_damage_growthC_1"], level - 1) * Math.Pow((App.num["chara_damage_growthC_2"] - App.num["chara_damage_growthC_3"] * id), id);
            }
            else if(id > App.num["chara_damage_border_id"])
            {
                down = Math.Pow(App.num["chara_damage_growthC_1"], level - 1) * Math.Pow((App.num["chara_damage_growthC_2"] - App.num["chara_damage_growthC_3"] * App.num["chara_damage_border_id"]), id);
            }
            return up * up2 * down * App.num["chara_damage_scale"] + App.num["chara_damage_base"];
        }
        /// <summary>
        /// Up to main_cost_max, the cost is read from a per-count key. Beyond it, the last entry
        /// grows geometrically: with max 10 and num 12, the cost is main_cost_n10·growth²·scale +
        /// base. The float max formats as "10", which builds the key "main_cost_n10".
        /// </summary>
        public static double CostMainChara(long num)
        {
            if (num <= App.num["main_cost_max"])
            {
                return App.num["main_cost_n" + num];
            }
            else
            {
                return App.num["main_cost_n" + App.num["main_cost_max"]] * Math.Pow(App.num["main_cost_growth"], num - (int)App.num["main_cost_max"]) * App.num["main_cost_scale"] + App.num["main_cost_base"];
            }
        }
        /// <summary>
        /// Ids other than 0 and 1 use init·growth^(num−1)·scale + base, so num 1 gives init·scale +
        /// base. Id 1 ignores init.
        /// </summary>
        public static double CostChara(double init, long num , int charaID = 0)
        {
            if (charaID == 0)
            {
                // Mainキャラクターの場合
                return CostPlayerHP(init, num);
            }
            if (charaID == 1)
            {
                // touchの場合
                return CostMainChara(num);
            }
            return init*Math.Pow(App.num["chara_cost_growth"], num-1) * App.num["chara_cost_scale"] + App.num["chara_cost_base"];
        }

        public static double GetEnemyHP(long floor)
        {
            int bossFloor;
            // A value that fails to parse falls back to boss floor 50 and level 15.
            if (!int.TryParse(Server.GetBind("special_boss_floor"), out bossFloor)) bossFloor = 50;
            int bossLevel;
            if (!int.TryParse(Server.GetBind("special_boss_level"), out bossLevel)) bossLevel = 15;

            double hp = 0;
            // Integer division: with interval 5, floor 12 gives level 12/5 + 1 = 3. The float
            // interval is truncated to int.
            long level = floor;
            level /= (int)App.num["enemy_hp_interval"];
            level += 1;

            // Every floor from bossFloor onward adds bossLevel; with the defaults, floor 60 gets
            // level + 15.
            if (floor >= bossFloor)
            {
                // ボス時の計算
                level += bossLevel;
            }

            // The level at the border floor, computed the same way. Range 2 continues from
            // growthB^borderLevel and grows by growthC per level past it, with no base term.
            long borderLevel = (long)App.num["enemy_hp_border_floor"];
            borderLevel /= (int)App.num["enemy_hp_interval"];
            borderLevel += 1;
            if (floor <= App.num["enemy_hp_border_floor"])
            {
                // 区間１の場合
                hp = App.num["enemy_hp_scale"]*Math.Pow(App.num["enemy_hp_growthA"], level) + App.num["enemy_hp_base"];
            }
            else
            {
                // 区間２
                hp = App.num["enemy_hp_scale"] * Math.Pow(App.num["enemy_hp_growthB"], borderLevel) * Math.Pow(App.num["enemy_hp_growthC"], level - borderLevel);
            }
            // ランダム値
            hp = hp + (hp * UnityEngine.Random.Range(App.num["enemy_hp_r_a"], App.num["enemy_hp_r_b"]));
            // The multiplier is applied after the random spread.
            if (floor % (int)App.num["enemy_hp_base_div"] == 0)
            {
                // 10の倍数の場合
                hp = GetBossHP(floor, hp);
            }
            return hp;
        }
        /// <summary>
        /// gold = a fresh GetEnemyHP(floor) × (base + scale·level), with level held at borderLevel
        /// past the border floor. The fresh call means the spread and boss multiplier differ from
        /// the HP actually shown.
        /// </summary>
        public static double GetEnemyGold(long floor)
        {
            double gold = 0;
            long level = floor;
            level /= (int)App.num["enemy_gold_interval"];
            level += 1;

            long borderLevel = (long)App.num["enemy_gold_border_floor"];
            borderLevel /= (int)App.num["enemy_gold_interval"];
            borderLevel += 1;

            if (floor <= App.num["enemy_gold_border_floor"])
            {
                // 区間１の場合
                gold = GetEnemyHP(floor) * (App.num["enemy_gold_base"] + App.num["enemy_gold_scale"] * level);
            }
            else
            {
                // 区間２
                gold = GetEnemyHP(floor) * (App.num["enemy_gold_base"] + App.num["enemy_gold_scale"] * borderLevel);
            }
            if (floor % (int)App.num["enemy_gold_base_div"] == 0)
            {
                // 10の倍数の場合
                gold = GetBossGold(floor, gold);
            }
            return gold;
        }
        /// <summary>
        /// Patterns are tried in order 1..max, and the first i where floor % div equals res_i
        /// applies mul_i. For example, div 50, res_1 0 and mul_1 3 triple the HP on floor 100. With
        /// no match, hp is returned unchanged.
        /// </summary>
        public static double GetBossHP(long floor, double hp)
        {
            int max = (int)App.num["enemy_hp_pat_max"];
            int div = (int)App.num["enemy_hp_pat_div"];
            for (int i = 1; i <= max; i++)
            {
                if (floor % div == (int)App.num["enemy_hp_res_" + i])
                {
                    return hp * App.num["enemy_hp_mul_" + i];
                }
            }
            return hp;
        }
        /// <summary>
        /// Uses the same first-match scheme as GetBossHP, with the gold keys.
        /// </summary>
        public static double GetBossGold(long floor, double gold)
        {
            int max = (int)App.num["enemy_gold_pat_max"];
            int div = (int)App.num["enemy_gold_pat_div"];
            for (int i = 1; i <= max; i++)
            {
                if (floor % div == (int)App.num["enemy_gold_res_" + i])
                {
                    return gold * App.num["enemy_gold_mul_" + i];
                }
            }
            return gold;
        }

        /// <summary>
        /// Same shape as GetTapDamage, with the player_hp keys; GetCharaDamage uses it for id 0.
        /// </summary>
        public static double GetPlayerHP(long level)
        {
            return App.num["player_hp_scale"] * level * Math.Pow(App.num["player_hp_growth"], level) + App.num["player_hp_base"];
        }
        /// <summary>
        /// Geometric in num, starting at init·scale + base when num is 1.
        /// </summary>
        public static double CostPlayerHP(double init, long num)
        {
            return init * Math.Pow(App.num["player_hp_cost_growth"], num-1) * App.num["player_hp_cost_scale"] + App.num["player_hp_cost_base"];
        }

    }
}
