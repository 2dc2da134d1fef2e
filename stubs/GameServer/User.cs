// Stand-in for the game's server: the state it keeps per user (in memory only).
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>A user of the game, found by device name (userName). Changed only under the server's lock.</summary>
    public class User
    {
        public int uid;
        public string uuid;
        public string userName;
        public string password;
        public string fullName;
        public string phone = "";
        public string openId = "";
        public string unionId = "";
        public string imgUrl = "";
        /// <summary>The balance (PlayerInfo.gold on the client).</summary>
        public double income;
        /// <summary>The vitality ("reward" in game_info and update_vitality); refills one per config "interval" minutes.</summary>
        public int vitality;
        public DateTime vitalityTime;
        public int level = 1;
        /// <summary>The day (yyyy-MM-dd) the daily props and tasks were last reset for.</summary>
        public string day;
        public DateTime lastPing;
        public int adCount;
        public Dictionary<int, UserProp> props = new Dictionary<int, UserProp>();
        /// <summary>Task progress by task id; the record id the client sends back to task_gain is the task id.</summary>
        public Dictionary<int, UserTask> tasks = new Dictionary<int, UserTask>();
        public List<Record> signs = new List<Record>();
        public List<Record> withdraws = new List<Record>();
        public List<Record> prizes = new List<Record>();
        public int prizeDrawsToday;
        /// <summary>The red-envelope (profit) task: its log id, gains since the last reset and the next reward.</summary>
        public int profitLogId;
        public int profitGains;
        public double profitNext;
        public Dictionary<int, Record> battles = new Dictionary<int, Record>();

        public int PropCount(int propId)
        {
            UserProp p;
            return props.TryGetValue(propId, out p) ? p.num : 0;
        }
    }

    public class UserProp
    {
        public int propId;
        public int num;
        public string remark = "";
        public int propPower;
        public int propStatus;
        public int costToday;
    }

    public class UserTask
    {
        public int taskId;
        public int finishNum;
        public bool finish;
        public bool gain;
        public DateTime time;
    }

    /// <summary>A dated record (sign-in, withdraw, lottery draw, battle): id, time and a few numbers.</summary>
    public class Record
    {
        public int id;
        public DateTime time;
        public int choose;
        public double num;
        public string prizeId = "";
        public int level;
        public int point;
        public int missionAward;
        public bool gain;
        public bool gainProps;
    }
}
