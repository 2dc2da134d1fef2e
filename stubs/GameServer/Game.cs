// Stand-in for the game's server: the answers to every path, computed from the users' state and seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        class TaskDef
        {
            public int id;
            public int typeid;
            public string title;
            public string content;
            public string script;
            public string key;      // the script's last field: what progresses the task
            public int need;        // the script's last value (the client reads it from the ":N}" ending)
            public JsonData rewards;
            public bool daily;
        }

        JsonData seed;
        JsonData config;
        Dictionary<int, int> initProps = new Dictionary<int, int>();
        List<int> dailyProps = new List<int>();
        List<TaskDef> taskDefs = new List<TaskDef>();
        Dictionary<int, TaskDef> taskById = new Dictionary<int, TaskDef>();
        readonly Dictionary<string, User> usersByName = new Dictionary<string, User>();
        readonly Dictionary<string, User> usersByToken = new Dictionary<string, User>();
        readonly Random random = new Random();
        int nextUid = 10001;
        int nextRecordId = 1;

        /// <summary>The user registered with this device name (userName), or null. For tests; read it between requests.</summary>
        public User FindUser(string userName)
        {
            lock (gate)
            {
                User u;
                return userName != null && usersByName.TryGetValue(userName, out u) ? u : null;
            }
        }

        void LoadSeed()
        {
            seed = ReadSeed();
            config = seed["config"];
            JsonData init = JsonMapper.ToObject(config["create_init_prop_num"].ToString());
            foreach (string k in init.Keys)
            {
                initProps[int.Parse(k)] = int.Parse(init[k].ToString());
            }
            for (int i = 0; i < seed["dailyProps"].Count; i++)
            {
                dailyProps.Add((int)seed["dailyProps"][i]);
            }
            JsonData tasks = seed["tasks"];
            for (int i = 0; i < tasks.Count; i++)
            {
                JsonData t = tasks[i];
                TaskDef d = new TaskDef();
                d.id = (int)t["id"];
                d.typeid = (int)t["typeid"];
                d.title = t["title"].ToString();
                d.content = HasKey(t, "content") ? t["content"].ToString() : "";
                d.script = t["script"].ToString();
                JsonData script = JsonMapper.ToObject(d.script);
                List<string> keys = script.Keys.ToList();
                d.key = keys[keys.Count - 1];
                d.need = (int)script[d.key];
                d.rewards = t["rewards"];
                d.daily = HasKey(t, "daily") && (bool)t["daily"];
                taskDefs.Add(d);
                taskById[d.id] = d;
            }
        }

        int ConfigInt(string key)
        {
            return int.Parse(config[key].ToString());
        }

        string Today()
        {
            return Clock().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        User UserByToken(string token)
        {
            User u;
            return token != null && usersByToken.TryGetValue(token, out u) ? u : null;
        }

        User NewUser(string userName, string password, string fullName)
        {
            User u = new User();
            u.uid = nextUid++;
            u.uuid = Guid.NewGuid().ToString("N");
            u.userName = userName;
            u.password = password;
            u.fullName = fullName;
            u.income = ToDouble(seed["initIncome"]);
            u.vitality = (int)seed["maxVitality"];
            u.vitalityTime = Clock();
            u.lastPing = Clock();
            u.day = Today();
            foreach (KeyValuePair<int, int> p in initProps)
            {
                u.props[p.Key] = new UserProp { propId = p.Key, num = p.Value };
            }
            foreach (TaskDef d in taskDefs)
            {
                u.tasks[d.id] = new UserTask { taskId = d.id, time = Clock() };
            }
            u.profitLogId = nextRecordId++;
            u.profitNext = ProfitReward();
            usersByName[userName] = u;
            return u;
        }

        // First request of a new day: daily props back to their initial count, daily tasks and lottery draws from zero.
        void NewDayCheck(User u)
        {
            string today = Today();
            if (u.day == today)
            {
                return;
            }
            u.day = today;
            foreach (int id in dailyProps)
            {
                Prop(u, id).num = initProps.ContainsKey(id) ? initProps[id] : 0;
            }
            foreach (UserProp p in u.props.Values)
            {
                p.costToday = 0;
            }
            foreach (TaskDef d in taskDefs)
            {
                if (d.daily)
                {
                    u.tasks[d.id] = new UserTask { taskId = d.id, time = Clock() };
                }
            }
            u.prizeDrawsToday = 0;
        }

        UserProp Prop(User u, int propId)
        {
            UserProp p;
            if (!u.props.TryGetValue(propId, out p))
            {
                p = new UserProp { propId = propId };
                u.props[propId] = p;
            }
            return p;
        }

        void RefillVitality(User u)
        {
            int max = (int)seed["maxVitality"];
            DateTime now = Clock();
            if (u.vitality >= max)
            {
                u.vitalityTime = now;
                return;
            }
            int step = Math.Max(1, ConfigInt("interval")) * 60;
            int n = (int)((now - u.vitalityTime).TotalSeconds / step);
            if (n > 0)
            {
                u.vitality = Math.Min(max, u.vitality + n);
                u.vitalityTime = u.vitality >= max ? now : u.vitalityTime.AddSeconds(n * step);
            }
        }

        // Reward id 2 is gold (the balance), anything else a prop (1 = exp, 200 = diamonds).
        void Credit(User u, int id, double value)
        {
            if (id == 2)
            {
                u.income += value;
            }
            else
            {
                Prop(u, id).num += (int)value;
            }
        }

        double ProfitReward()
        {
            JsonData p = seed["profitTask"];
            return random.Next((int)p["min"], (int)p["max"] + 1);
        }

        static JsonData Ok(JsonData data, string msg = "success")
        {
            JsonData d = Obj("code", 200, "msg", msg);
            if (data != null)
            {
                d["data"] = data;
            }
            return d;
        }

        static JsonData Fail(string msg, JsonData data = null)
        {
            JsonData d = Obj("code", -1, "msg", msg);
            if (data != null)
            {
                d["data"] = data;
            }
            return d;
        }

        void AddRoutes()
        {
            Route("user_find", UserFind, true);
            Route("user_register", UserRegister, true);
            Route("user_token", UserToken, true);
            Route("user_auth", UserAuth);
            Route("user_info", UserInfo);
            Route("user_ping", UserPing);
            Route("game_info", GameInfo);
            Route("game_config", r => Ok(new JsonData(JsonMapper.ToJson(config))), true);
            Route("game_prop", r => Ok(seed["props"]), true);
            Route("update_vitality", UpdateVitality);
            Route("ad_list", AdList, true);
            Route("ad_finish", AdFinish);
            Route("ad_h5", r => Ok(Obj("url", seed["h5Url"])), true);
            Route("withdraw_list", WithdrawList);
            Route("withdraw_create", WithdrawCreate);
            Route("findWithdraw", FindWithdraw);
            Route("withdraw_withdrawDayList", WithdrawDayList, true);
            Route("prizeInfo_info", PrizeInfo, true);
            Route("prizeInfo_prizewinning", PrizeWinning);
            Route("prizeInfo_list", PrizeList);
            Route("prizeInfo_gain", PrizeGain);
            Route("profitTaskinfo_list", ProfitList, true);
            Route("profitTaskinfo_detail", ProfitDetail);
            Route("profitTaskinfo_gain", ProfitGain);
            Route("profitTaskinfo_reset", ProfitReset);
            Route("user_prop", UserPropList);
            Route("user_cost", UserCost);
            Route("user_add", UserAdd);
            Route("user_costPropInfo", UserCostPropInfo);
            Route("single_battleList", SingleBattleList);
            Route("battle_total", BattleTotal);
            Route("battle_list", BattleList, true);
            Route("battle_scoreUpdate", BattleScoreUpdate);
            Route("battle_gain", r => BattleGain(r, false));
            Route("battle_gainProps", r => BattleGain(r, true));
            Route("battle_reset", BattleReset);
            Route("task_list", TaskList);
            Route("task_detail", TaskDetail);
            Route("task_gain", TaskGain);
            Route("task_unGainNum", TaskUnGainNum);
            Route("task_checkFinishTask", TaskCheckFinish);
            Route("task_resetStatus", TaskResetStatus);
            Route("sign_list", SignList);
            Route("sign_gain", SignGain);
        }

        // ---- user ----

        JsonData UserFields(User u)
        {
            return Obj("uid", u.uid, "uuid", u.uuid, "userName", u.userName, "fullName", u.fullName, "phone", u.phone,
                "openId", u.openId, "imgUrl", u.imgUrl);
        }

        JsonData UserFind(Req r)
        {
            User u = FindUser(r.Str("userName"));
            if (u == null)
            {
                return Obj("error_code", -1, "msg", "用户不存在");
            }
            return UserFields(u);
        }

        JsonData UserRegister(Req r)
        {
            string name = r.Str("userName");
            if (string.IsNullOrEmpty(name))
            {
                throw new Failure(400, "userName missing");
            }
            if (FindUser(name) != null)
            {
                return Obj("error_code", 1, "msg", "用户已存在");
            }
            string fullName = r.Str("fullName");
            User u = NewUser(name, r.Str("password") ?? name, string.IsNullOrEmpty(fullName) ? "游客" + nextUid : fullName);
            return UserFields(u);
        }

        JsonData UserToken(Req r)
        {
            User u = FindUser(r.Str("username"));
            if (u == null || u.password != (r.Str("password") ?? ""))
            {
                throw new Failure(400, "invalid_grant: bad username or password");
            }
            string token = Guid.NewGuid().ToString("N");
            usersByToken[token] = u;
            return Obj("access_token", token, "token_type", "bearer", "expires_in", 43199, "scope", "all", "uid", u.uid);
        }

        JsonData UserAuth(Req r)
        {
            return Ok(Obj("uid", r.User.uid, "userName", r.User.userName, "fullName", r.User.fullName, "authenticated", true));
        }

        JsonData UserInfo(Req r)
        {
            string openId = r.Str("openId");
            if (string.IsNullOrEmpty(openId))
            {
                return Obj("error_code", -1, "msg", "微信授权失败");
            }
            foreach (User other in usersByName.Values)
            {
                if (other != r.User && other.openId == openId)
                {
                    return Obj("error_code", 208, "msg", "该微信已绑定其他账号");
                }
            }
            r.User.openId = openId;
            r.User.unionId = r.Str("unionId") ?? "";
            r.User.imgUrl = Url + "/photo.png";
            return Obj("code", 200, "fullName", r.User.fullName, "openId", r.User.openId, "unionId", r.User.unionId, "imgUrl", r.User.imgUrl);
        }

        JsonData UserPing(Req r)
        {
            r.User.lastPing = Clock();
            return Ok(Obj("time", Clock()));
        }

        JsonData GameInfo(Req r)
        {
            User u = r.User;
            RefillVitality(u);
            return Ok(Obj("uid", u.uid, "fullName", u.fullName, "income", u.income, "reward", u.vitality,
                "maxReward", (int)seed["maxVitality"], "level", u.level, "iswithdraw", u.withdraws.Count > 0));
        }

        JsonData UpdateVitality(Req r)
        {
            User u = r.User;
            RefillVitality(u);
            int delta = r.Int("reward", 0);
            if (u.vitality + delta < 0)
            {
                return Fail("体力不足", Obj("reward", u.vitality));
            }
            u.vitality += delta;
            return Ok(Obj("reward", u.vitality));
        }

        // ---- props ----

        static JsonData PropJson(UserProp p)
        {
            return Obj("propId", p.propId, "num", p.num, "remark", p.remark, "propPower", p.propPower, "propStatus", p.propStatus);
        }

        JsonData UserPropList(Req r)
        {
            return Ok(Arr(r.User.props.Values.OrderBy(p => p.propId).Select(PropJson)));
        }

        // Shared by user_add and user_cost: propPower/propStatus/remark set, income added, level 1 = one level up.
        void ApplyPropFields(Req r, UserProp p)
        {
            if (r.Has("propPower")) p.propPower = r.Int("propPower", 0);
            if (r.Has("propStatus")) p.propStatus = r.Int("propStatus", 0);
            if (r.Has("remark")) p.remark = r.Str("remark") ?? "";
            if (r.Has("income")) r.User.income += r.Num("income", 0);
            if (r.Int("level", -1) == 1) r.User.level += 1;
        }

        JsonData UserAdd(Req r)
        {
            if (!r.Has("propId"))
            {
                return Fail("propId missing");
            }
            UserProp p = Prop(r.User, r.Int("propId", 0));
            p.num += Math.Max(0, r.Int("num", 0));
            ApplyPropFields(r, p);
            return Ok(PropJson(p));
        }

        JsonData UserCost(Req r)
        {
            if (!r.Has("propId"))
            {
                return Fail("propId missing");
            }
            UserProp p = Prop(r.User, r.Int("propId", 0));
            int num = Math.Max(0, r.Int("num", 0));
            if (num > p.num)
            {
                return Fail("道具不足", PropJson(p));
            }
            p.num -= num;
            p.costToday += num;
            ApplyPropFields(r, p);
            return Ok(PropJson(p));
        }

        JsonData UserCostPropInfo(Req r)
        {
            UserProp p = Prop(r.User, r.ArgInt(0, 0));
            return Ok(Obj("propId", p.propId, "num", p.num, "costNum", p.costToday));
        }

        // ---- ads ----

        JsonData AdList(Req r)
        {
            int type = r.ArgInt(0, 0);
            List<JsonData> list = new List<JsonData>();
            for (int i = 0; i < seed["ads"].Count; i++)
            {
                if (type == 0 || (int)seed["ads"][i]["type"] == type)
                {
                    list.Add(seed["ads"][i]);
                }
            }
            return Ok(Arr(list));
        }

        // A watched video counts for the tasks that wait for videos ("eventDayCloseProp").
        JsonData AdFinish(Req r)
        {
            r.User.adCount++;
            Progress(r.User, "eventDayCloseProp", 1);
            return Ok(Obj("num", r.User.adCount));
        }

        // ---- withdraw ----

        JsonData WithdrawJson(Record w, User u)
        {
            return Obj("id", w.id, "choose", w.choose, "num", w.num, "status", 1, "fullName", u.fullName, "createTime", w.time);
        }

        Record AddWithdraw(User u, int choose, double num)
        {
            Record w = new Record { id = nextRecordId++, time = Clock(), choose = choose, num = num };
            u.withdraws.Add(w);
            return w;
        }

        JsonData WithdrawList(Req r)
        {
            return Ok(Arr(r.User.withdraws.OrderByDescending(w => w.id).Select(w => WithdrawJson(w, r.User))));
        }

        string WithdrawRefusal(User u, double num)
        {
            if (u.openId == "") return "请先绑定微信";
            if (num <= 0) return "提现金额错误";
            if (u.income < num * 10000) return "余额不足";
            return null;
        }

        // num is in yuan; the balance is in gold, 10000 to the yuan.
        JsonData WithdrawCreate(Req r)
        {
            double num = r.Num("num", 0);
            string refusal = WithdrawRefusal(r.User, num);
            if (refusal != null)
            {
                return Fail(refusal);
            }
            r.User.income -= num * 10000;
            return Ok(WithdrawJson(AddWithdraw(r.User, r.Int("choose", 0), num), r.User));
        }

        JsonData FindWithdraw(Req r)
        {
            int choose = r.Int("choose", 0);
            double num = r.Num("num", 0);
            int count = r.User.withdraws.Count(w => w.choose == choose);
            return Ok(Obj("choose", choose, "num", num, "count", count, "canWithdraw", WithdrawRefusal(r.User, num) == null));
        }

        JsonData WithdrawDayList(Req r)
        {
            string today = Today();
            List<JsonData> list = new List<JsonData>();
            foreach (User u in usersByName.Values)
            {
                foreach (Record w in u.withdraws)
                {
                    if (w.time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == today)
                    {
                        list.Add(WithdrawJson(w, u));
                    }
                }
            }
            return Ok(Arr(list.OrderByDescending(j => (int)j["id"])));
        }

        // ---- lottery ----

        JsonData PrizeInfo(Req r)
        {
            List<JsonData> list = new List<JsonData>();
            for (int i = 0; i < seed["prizes"].Count; i++)
            {
                JsonData p = seed["prizes"][i];
                JsonData d = Obj("id", (int)p["id"], "prizeId", p["prizeId"].ToString(), "title", p["title"].ToString());
                if (HasKey(p, "rewards"))
                {
                    d["rewards"] = JsonMapper.ToJson(p["rewards"]);
                }
                list.Add(d);
            }
            return Ok(Arr(list));
        }

        JsonData PrizeOf(string prizeId)
        {
            for (int i = 0; i < seed["prizes"].Count; i++)
            {
                if (seed["prizes"][i]["prizeId"].ToString() == prizeId)
                {
                    return seed["prizes"][i];
                }
            }
            return null;
        }

        JsonData PrizeRecordJson(Record p)
        {
            JsonData prize = PrizeOf(p.prizeId);
            JsonData d = Obj("id", p.id, "prizeId", p.prizeId, "title", prize["title"].ToString(), "gain", p.gain ? 1 : 0, "createTime", p.time);
            if (HasKey(prize, "rewards"))
            {
                d["rewards"] = JsonMapper.ToJson(prize["rewards"]);
            }
            return d;
        }

        // Drawn at random by the prizes' weights, at most prize_num "max" times a day; counts for the lottery task.
        JsonData PrizeWinning(Req r)
        {
            User u = r.User;
            JsonData limits = JsonMapper.ToObject(config["prize_num"].ToString());
            if (u.prizeDrawsToday >= (int)limits["max"])
            {
                return Fail("今日抽奖次数已用完", Obj());
            }
            JsonData prizes = seed["prizes"];
            int total = 0;
            for (int i = 0; i < prizes.Count; i++)
            {
                total += (int)prizes[i]["weight"];
            }
            int roll = random.Next(total);
            JsonData won = prizes[prizes.Count - 1];
            for (int i = 0; i < prizes.Count; i++)
            {
                roll -= (int)prizes[i]["weight"];
                if (roll < 0)
                {
                    won = prizes[i];
                    break;
                }
            }
            Record p = new Record { id = nextRecordId++, time = Clock(), prizeId = won["prizeId"].ToString() };
            u.prizes.Add(p);
            u.prizeDrawsToday++;
            Progress(u, "lottery", 1);
            return Ok(PrizeRecordJson(p));
        }

        JsonData PrizeList(Req r)
        {
            return Ok(Arr(r.User.prizes.OrderByDescending(p => p.id).Select(PrizeRecordJson)));
        }

        JsonData PrizeGain(Req r)
        {
            int id = r.ArgInt(0, 0);
            Record p = r.User.prizes.FirstOrDefault(x => x.id == id);
            if (p == null)
            {
                return Fail("没有这条抽奖记录");
            }
            if (p.gain)
            {
                return Fail("奖励已领取", PrizeRecordJson(p));
            }
            JsonData prize = PrizeOf(p.prizeId);
            if (HasKey(prize, "rewards"))
            {
                Credit(r.User, (int)prize["rewards"]["id"], ToDouble(prize["rewards"]["value"]));
            }
            p.gain = true;
            return Ok(PrizeRecordJson(p));
        }

        // ---- red-envelope (profit) task ----

        JsonData ProfitList(Req r)
        {
            JsonData p = seed["profitTask"];
            return Ok(Arr(new[] { Obj("id", (int)p["id"], "typeid", (int)p["typeid"], "title", p["title"].ToString(), "num", (int)p["perDay"]) }));
        }

        JsonData ProfitJson(User u, double value)
        {
            JsonData p = seed["profitTask"];
            string rewards = JsonMapper.ToJson(Arr(new[] { Obj("id", 2, "value", value) }));
            return Obj("id", u.profitLogId, "taskId", (int)p["id"], "typeid", (int)p["typeid"], "num", u.profitGains,
                "max", (int)p["perDay"], "rewards", rewards);
        }

        JsonData ProfitDetail(Req r)
        {
            if (r.User.profitGains >= (int)seed["profitTask"]["perDay"])
            {
                return Obj("code", 200, "msg", "无红包可领取");
            }
            return Ok(ProfitJson(r.User, r.User.profitNext));
        }

        // /profitTaskinfo/gain/{logId}/{choose}: choose -1 is the online gift box, worth user_box_income for the
        // box just opened (prop 6 spent today); otherwise the envelope's own reward.
        JsonData ProfitGain(Req r)
        {
            User u = r.User;
            if (r.ArgInt(0, 0) != u.profitLogId)
            {
                return Fail("红包不存在");
            }
            if (u.profitGains >= (int)seed["profitTask"]["perDay"])
            {
                return Fail("今日红包已领完");
            }
            int choose = r.ArgInt(1, 1);
            double value = u.profitNext;
            if (choose == -1)
            {
                JsonData income = JsonMapper.ToObject(config["user_box_income"].ToString());
                string box = Math.Max(1, initProps[6] - u.PropCount(6)).ToString();
                if (HasKey(income, box))
                {
                    value = double.Parse(income[box].ToString(), CultureInfo.InvariantCulture);
                }
            }
            u.income += value;
            u.profitGains++;
            u.profitNext = ProfitReward();
            JsonData d = ProfitJson(u, value);
            d["choose"] = choose;
            return Ok(d);
        }

        // /profitTaskinfo/reset/{logId}/{taskId}: the day's gains from zero again; grants nothing.
        JsonData ProfitReset(Req r)
        {
            r.User.profitGains = 0;
            JsonData d = ProfitJson(r.User, 0);
            d["rewards"] = "[]";
            return Ok(d);
        }

        // ---- battles ----

        int BattleCount()
        {
            return (int)seed["battles"]["count"];
        }

        JsonData StageRewards(int id)
        {
            return Arr(new[] { Obj("id", 2, "value", 50 + 10 * id) });
        }

        JsonData StageProps(int id)
        {
            return Arr(new[] { Obj("id", 200, "value", 5 + id / 7) });
        }

        JsonData BattleList(Req r)
        {
            int size = Math.Max(1, r.Int("pageSize", 10));
            int page = Math.Max(1, r.Int("pageNo", 1));
            int per = (int)seed["battles"]["perBigStage"];
            List<JsonData> list = new List<JsonData>();
            for (int id = (page - 1) * size + 1; id <= Math.Min(BattleCount(), page * size); id++)
            {
                list.Add(Obj("id", id, "level", (id - 1) / per + 1, "mission", 10 * id, "remark", "第" + id + "关",
                    "rewards", JsonMapper.ToJson(StageRewards(id)), "props", JsonMapper.ToJson(StageProps(id))));
            }
            return Ok(Arr(list));
        }

        JsonData BattleJson(Record b)
        {
            return Obj("id", b.id, "battleId", b.choose, "level", b.level, "point", b.point, "missionAward", b.missionAward,
                "num", (int)b.num, "gain", b.gain ? 1 : 0, "gainProps", b.gainProps ? 1 : 0, "createTime", b.time);
        }

        // /single/battleList(/battleId): that battle's record, else the last one finished; no "data" when none.
        JsonData SingleBattleList(Req r)
        {
            int id = r.ArgInt(0, 0);
            Dictionary<int, Record> battles = r.User.battles;
            if (id == 0 && battles.Count > 0)
            {
                id = battles.Keys.Max();
            }
            return battles.ContainsKey(id) ? Ok(BattleJson(battles[id])) : Obj("code", 200, "msg", "无闯关记录");
        }

        JsonData BattleTotal(Req r)
        {
            Dictionary<int, Record> battles = r.User.battles;
            return Ok(Obj("total", BattleCount(), "finish", battles.Count, "battleId", battles.Count > 0 ? battles.Keys.Max() : 0,
                "point", battles.Values.Sum(b => b.point)));
        }

        JsonData BattleScoreUpdate(Req r)
        {
            int id = r.Int("battleId", 0);
            if (id < 1 || id > BattleCount())
            {
                return Fail("关卡不存在");
            }
            Record b;
            if (!r.User.battles.TryGetValue(id, out b))
            {
                b = new Record { id = nextRecordId++, choose = id };
                r.User.battles[id] = b;
            }
            b.time = Clock();
            b.level = r.Int("level", b.level);
            b.point = Math.Max(b.point, r.Int("point", 0));
            b.missionAward = Math.Max(b.missionAward, r.Int("missionAward", 0));
            b.num += r.Int("num", 1);
            Progress(r.User, "eventDayCloseBattle", 1);
            return Ok(BattleJson(b));
        }

        // /battle/gain/{id} credits the stage's rewards, /battle/gainProps/{id} its props; each once.
        JsonData BattleGain(Req r, bool props)
        {
            int id = r.ArgInt(0, 0);
            Record b;
            if (!r.User.battles.TryGetValue(id, out b) || (props ? b.gainProps : b.gain))
            {
                return Fail("不能领取", Obj("battleId", id, "propsAward", "[]"));
            }
            JsonData award = props ? StageProps(id) : StageRewards(id);
            for (int i = 0; i < award.Count; i++)
            {
                Credit(r.User, (int)award[i]["id"], ToDouble(award[i]["value"]));
            }
            if (props) b.gainProps = true; else b.gain = true;
            return Ok(Obj("battleId", id, "propsAward", JsonMapper.ToJson(award)));
        }

        // /battle/reset/{id}: the records from that battle on are cleared (1 or none = start over).
        JsonData BattleReset(Req r)
        {
            int from = Math.Max(1, r.ArgInt(0, 1));
            foreach (int id in r.User.battles.Keys.Where(k => k >= from).ToList())
            {
                r.User.battles.Remove(id);
            }
            return Ok(Obj("battleId", r.User.battles.Count > 0 ? r.User.battles.Keys.Max() : 0));
        }

        // ---- tasks ----

        // typeids absent or empty = every task; pageSize limits the count (pageNo is not used: the lists are short).
        List<TaskDef> TasksOf(Req r)
        {
            List<int> types = r.Ints("typeids");
            IEnumerable<TaskDef> defs = taskDefs.Where(d => types.Count == 0 || types.Contains(d.typeid));
            if (r.Has("pageSize") && r.Int("pageSize", 0) > 0)
            {
                defs = defs.Take(r.Int("pageSize", 0));
            }
            return defs.ToList();
        }

        static JsonData TaskDefJson(TaskDef d)
        {
            return Obj("id", d.id, "typeid", d.typeid, "title", d.title, "content", d.content, "script", d.script,
                "rewards", JsonMapper.ToJson(d.rewards));
        }

        JsonData TaskRecordJson(User u, TaskDef d)
        {
            UserTask t = u.tasks[d.id];
            return Obj("id", d.id, "taskId", d.id, "typeid", d.typeid, "finishNum", t.finishNum, "finish", t.finish ? 1 : 0,
                "gain", t.gain ? 1 : 0, "hidden", false, "rate", Math.Min(100, t.finishNum * 100 / Math.Max(1, d.need)), "ctime", t.time);
        }

        JsonData TaskList(Req r)
        {
            return Ok(Arr(TasksOf(r).Select(TaskDefJson)));
        }

        JsonData TaskDetail(Req r)
        {
            return Ok(Arr(TasksOf(r).Select(d => TaskRecordJson(r.User, d))));
        }

        // A task moves on by num (the balance tasks, key "income", take the balance itself) and finishes at its need
        // (a balance task only while the balance reaches it).
        void Advance(User u, TaskDef d, int num)
        {
            UserTask t = u.tasks[d.id];
            if (t.gain)
            {
                return;
            }
            int value = d.key == "income" ? (int)Math.Floor(u.income) : t.finishNum + num;
            t.finishNum = Math.Max(0, Math.Min(d.need, value));
            if (d.key == "income" && t.finishNum < d.need)
            {
                t.finish = false;
            }
            if (t.finishNum >= d.need && !t.finish)
            {
                t.finish = true;
                t.time = Clock();
            }
        }

        void Progress(User u, string key, int num)
        {
            foreach (TaskDef d in taskDefs)
            {
                if (d.key == key)
                {
                    Advance(u, d, num);
                }
            }
        }

        // By task id (taskid), else by type (typeid); num defaults to 1. Replies with the records touched.
        JsonData TaskCheckFinish(Req r)
        {
            int num = r.Int("num", 1);
            List<TaskDef> defs = new List<TaskDef>();
            if (r.Has("taskid"))
            {
                TaskDef d;
                if (!taskById.TryGetValue(r.Int("taskid", 0), out d))
                {
                    return Fail("任务不存在");
                }
                defs.Add(d);
            }
            else if (r.Has("typeid"))
            {
                int type = r.Int("typeid", 0);
                defs.AddRange(taskDefs.Where(d => d.typeid == type));
            }
            foreach (TaskDef d in defs)
            {
                Advance(r.User, d, num);
            }
            return Ok(Arr(defs.Select(d => TaskRecordJson(r.User, d))));
        }

        // Progress back to num (default 0), unfinished and not gained: the task can be done again.
        JsonData TaskResetStatus(Req r)
        {
            int num = Math.Max(0, r.Int("num", 0));
            List<TaskDef> defs = new List<TaskDef>();
            if (r.Has("taskid"))
            {
                defs.AddRange(taskDefs.Where(d => d.id == r.Int("taskid", 0)));
            }
            else if (r.Has("typeid"))
            {
                defs.AddRange(taskDefs.Where(d => d.typeid == r.Int("typeid", 0)));
            }
            foreach (TaskDef d in defs)
            {
                r.User.tasks[d.id] = new UserTask { taskId = d.id, time = Clock() };
                Advance(r.User, d, num);
            }
            return Ok(Arr(defs.Select(d => TaskRecordJson(r.User, d))));
        }

        // /task/gain/{id}/{choose}: a finished, not yet gained task pays its rewards. Balance tasks (typeid 11,
        // key "income") are cash-outs: the reward is yuan, taken from the balance at 10000 gold each, to WeChat.
        JsonData TaskGain(Req r)
        {
            User u = r.User;
            TaskDef d;
            if (!taskById.TryGetValue(r.ArgInt(0, 0), out d))
            {
                return Fail("任务不存在");
            }
            UserTask t = u.tasks[d.id];
            if (d.key == "income")
            {
                Advance(u, d, 0);
            }
            if (t.gain)
            {
                return Fail("奖励已领取");
            }
            if (!t.finish)
            {
                return Fail("任务未完成");
            }
            if (d.key == "income")
            {
                double yuan = ToDouble(d.rewards[0]["value"]);
                string refusal = WithdrawRefusal(u, yuan);
                if (refusal != null)
                {
                    return Fail(refusal);
                }
                u.income -= yuan * 10000;
                AddWithdraw(u, d.id, yuan);
            }
            else
            {
                for (int i = 0; i < d.rewards.Count; i++)
                {
                    Credit(u, (int)d.rewards[i]["id"], ToDouble(d.rewards[i]["value"]));
                }
            }
            t.gain = true;
            t.time = Clock();
            JsonData data = TaskRecordJson(u, d);
            data["rewards"] = JsonMapper.ToJson(d.rewards);
            data["choose"] = r.ArgInt(1, 0);
            return Ok(data);
        }

        // /task/unGainNum/{types}: finished but not gained tasks of those types, under the joined key ("16,17")
        // and under each type alone.
        JsonData TaskUnGainNum(Req r)
        {
            string joined = string.Join(",", r.Args);
            List<int> types = new List<int>();
            foreach (string s in joined.Split(','))
            {
                int v;
                if (int.TryParse(s.Trim(), out v))
                {
                    types.Add(v);
                }
            }
            JsonData data = Obj();
            foreach (int type in types)
            {
                data[type.ToString()] = taskDefs.Count(d => d.typeid == type && r.User.tasks[d.id].finish && !r.User.tasks[d.id].gain);
            }
            data[joined] = taskDefs.Count(d => types.Contains(d.typeid) && r.User.tasks[d.id].finish && !r.User.tasks[d.id].gain);
            return Ok(data);
        }

        // ---- sign-in ----

        JsonData SignJson(Record s)
        {
            return Obj("id", s.id, "day", s.level, "time", s.time);
        }

        JsonData SignList(Req r)
        {
            int size = Math.Max(1, r.Int("pageSize", 7));
            int page = Math.Max(1, r.Int("pageNo", 1));
            return Ok(Arr(r.User.signs.OrderByDescending(s => s.id).Skip((page - 1) * size).Take(size).Select(SignJson)));
        }

        // One sign-in a day; "day" counts the days in a row; it moves the "sign" tasks (the newbie gift).
        JsonData SignGain(Req r)
        {
            DateTime today = Clock().Date;
            Record last = r.User.signs.Count > 0 ? r.User.signs[r.User.signs.Count - 1] : null;
            if (last != null && last.time.Date == today)
            {
                return Fail("今日已签到", SignJson(last));
            }
            int day = last != null && last.time.Date == today.AddDays(-1) ? last.level + 1 : 1;
            Record s = new Record { id = nextRecordId++, time = Clock(), level = day };
            r.User.signs.Add(s);
            Progress(r.User, "sign", 1);
            return Ok(SignJson(s));
        }
    }
}
