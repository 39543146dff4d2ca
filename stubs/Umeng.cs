// Stand-in for the Umeng analytics plug-in (Umeng.GA): it logs each event that the game reports.
using UnityEngine;

namespace Umeng
{
    public static class GA
    {
        public enum BonusSource { 玩家赠送 }

        public static void StartLevel(string level) { Host.Print("Umeng.GA StartLevel " + level); }
        public static void FinishLevel(string level) { Host.Print("Umeng.GA FinishLevel " + level); }
        public static void Use(string item, int amount, double price) { Host.Print("Umeng.GA Use " + item + " " + amount); }

        public static void Bonus(string item, int amount, double price, BonusSource source)
        {
            Host.Print("Umeng.GA Bonus " + item + " " + amount + " " + source);
        }
    }
}
