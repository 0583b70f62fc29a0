// Stand-in for the game's REST server: answers the edges ServerController calls, from users kept in memory.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace GameServer
{
    public class UserCard { public int Id, CardId, Amount, AmountUsed, AmountTotal, Level = 1; }
    public class Crate { public int Id, Type; public DateTime OpenTime; }
    public class Room { public string Name, Owner; public DateTime Created; }

    public class User
    {
        public int Id, Rank, Credits, Crystals, GamesPlayed, ConsecutiveWins;
        public string Name, Password = "", Email = "", GoogToken = "";
        public bool IsPowerUser;
        public DateTime Created = DateTime.UtcNow;
        public List<UserCard> Cards = new();
        public List<Crate> Crates = new();
        public HashSet<string> ReportedGames = new();
        public UserCard Card(int cardId) => Cards.Find(c => c.CardId == cardId);
    }

    public class Server
    {
        static readonly string[] ShipStats = { "max_hp", "hp_regen", "max_energy", "energy_regen", "max_speed", "acceleration_speed" };
        static readonly string[] ProjectileStats = { "damage", "max_distance", "speed" };

        public string Url;
        public int Port;
        public readonly Dictionary<string, User> Users = new(StringComparer.OrdinalIgnoreCase);
        public readonly List<Room> Rooms = new();
        public readonly JsonObject Data;
        public Random Rng = new();
        HttpListener listener;
        int nextId = 1;

        public Server()
        {
            using var stream = typeof(Server).Assembly.GetManifestResourceStream("gamedata.json");
            Data = JsonNode.Parse(stream).AsObject();
        }

        public static Server Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var s = new Server { Port = port, Url = "http://127.0.0.1:" + port };
            s.listener = new HttpListener();
            s.listener.Prefixes.Add(s.Url + "/");
            s.listener.Start();
            new Thread(s.Serve) { IsBackground = true, Name = "GameServer" }.Start();
            return s;
        }

        public void Stop() { try { listener.Close(); } catch (ObjectDisposedException) { } }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                string body;
                lock (this)
                {
                    try { body = Handle(ctx.Request.Url).ToJsonString(); }
                    catch (Exception e) { body = Fail(e.Message).ToJsonString(); }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes);
                ctx.Response.Close();
            }
        }

        static JsonObject Answer(bool status, JsonNode msgs) => new() { ["status"] = status, ["msgs"] = msgs };
        static JsonObject Ok(JsonNode msgs) => Answer(true, msgs);
        static JsonObject Fail(string msg) => Answer(false, new JsonArray(msg));
        static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");
        static int Int(JsonNode n) => (int)(double)n;
        JsonArray List(string key) => Data[key].AsArray();
        JsonNode Find(string list, string key, int value) => List(list).FirstOrDefault(n => Int(n[key]) == value);
        JsonNode Def(UserCard c) => Find("cards", "id", c.CardId);
        JsonNode CrateDef(int type) => Find("crates", "type", type);
        int Pick(JsonNode def, string what) => Rng.Next(Int(def[what + "_min"]), Int(def[what + "_max"]) + 1);

        public JsonObject Handle(Uri url)
        {
            var q = HttpUtility.ParseQueryString(url.Query);
            string[] parts = url.AbsolutePath.Trim('/').Split('/');
            string edge = parts[0] + "/" + (parts.Length > 1 ? parts[1] : "");
            string arg = parts.Length > 2 ? Uri.UnescapeDataString(parts[2]) : "";
            int.TryParse(arg, out int number);
            if (q["app_secret"] != (string)Data["app_secret"]) return Fail("Wrong app secret.");
            if (edge == "users/get_random_username")
                return q["big_random_secret"] == (string)Data["random_secret"] ? Ok(new JsonObject { ["username"] = NewName() }) : Fail("Wrong secret.");
            if (edge == "users/register") return Register(q["username"] ?? "", q["password"] ?? "", q["email"] ?? "", q["goog_token"] ?? "");

            User u = Auth(q["username"], q["password"], q["goog_token"]);
            if (u == null) return Fail("Wrong username or password.");
            switch (edge)
            {
                case "users/validate_password": return Ok(new JsonArray("Login successful."));
                case "users/get_user_data": return Ok(new JsonObject { ["data"] = UserData(u) });
                case "users/get_rank": return Ok(new JsonObject { ["rank"] = u.Rank });
                case "users/edit_user_details": return Edit(u, q["new_username"], q["new_password"], q["new_email"], q["new_goog_token"]);
                case "users/get_high_scores": return HighScores(u);
                case "users/increase_wins": CountWin(u); return Ok(new JsonObject { ["consecutive_wins"] = u.ConsecutiveWins });
                case "users/give_crystals":
                    if (number <= 0) return Fail("Nothing to give.");
                    u.Crystals += number;
                    return Ok(new JsonObject { ["crystals"] = u.Crystals });
                case "spaceships/get_fleet": return Ok(Fleet(u));
                case "spaceships/get_projectiles": return Ok(Projectiles(u));
                case "matchmaking/join_queue": return JoinQueue(u);
                case "matchmaking/report_no_room":
                    int dropped = Rooms.RemoveAll(r => r.Name == q["room_name"]);
                    return dropped > 0 ? Ok(new JsonArray("Room dropped.")) : Fail("No such room.");
                case "games/report_start":
                    return Ok(new JsonObject { ["game_id"] = q["game_id"], ["opponent"] = q["opponent"], ["type"] = q["type"] });
                case "games/report_end": return ReportEnd(u, q["opponent"] ?? "", q["result"] ?? "", q["game_id"] ?? "");
                case "crates/open": return OpenCrate(u, number, false);
                case "crates/unlock": return OpenCrate(u, number, true);
                case "crates/gift":
                    if (SlotCrates(u) >= Int(Data["slot_crates"])) return Fail("No free crate slot.");
                    return Ok(new JsonObject { ["crate_id"] = AddCrate(u, 1, Hours(1)).Id });
                case "upgrades/upgrade": return Upgrade(u, number);
                case "store/buy_crate": return BuyCrate(u, number);
                case "store/buy_cards": return BuyCards(u, number, parts.Length > 3 && int.TryParse(parts[3], out int amount) ? amount : 0);
                case "store/buy_credits": return BuyCredits(u, number);
                case "store/buy_crystals":
                    JsonNode product = List("crystal_products").FirstOrDefault(x => (string)x["id"] == arg);
                    if (product == null) return Fail("Unknown product.");
                    u.Crystals += Int(product["crystals"]);
                    return Ok(new JsonObject { ["new_crystals_amount"] = u.Crystals });
            }
            return Fail("Unknown edge " + url.AbsolutePath);
        }

        User Auth(string name, string password, string token)
        {
            if (!string.IsNullOrEmpty(token)) return Users.Values.FirstOrDefault(u => u.GoogToken == token);
            if (name == null || !Users.TryGetValue(name, out User user)) return null;
            return user.Password != "" && user.Password == password ? user : null;
        }

        string NewName()
        {
            var words = Data["name_words"].AsArray();
            while (true)
            {
                string name = (string)words[0][Rng.Next(words[0].AsArray().Count)] + (string)words[1][Rng.Next(words[1].AsArray().Count)] + Rng.Next(10, 1000);
                if (!Users.ContainsKey(name)) return name;
            }
        }

        JsonObject Register(string name, string password, string email, string token)
        {
            var errors = new JsonObject();
            void Error(string field, string kind, string msg) => errors[field] = new JsonObject { [kind] = msg };
            if (name == "") Error("username", "_empty", "This field cannot be left empty");
            else if (Users.ContainsKey(name)) Error("username", "_isUnique", "This value is already in use");
            if (email == "") Error("email", "_empty", "This field cannot be left empty");
            else if (Users.Values.Any(x => x.Email.Equals(email, StringComparison.OrdinalIgnoreCase))) Error("email", "_isUnique", "This value is already in use");
            if (token != "" && Users.Values.Any(x => x.GoogToken == token)) Error("goog_token", "_isUnique", "This value is already in use");
            if (token == "" && password == "") Error("password", "_empty", "This field cannot be left empty");
            if (errors.Count > 0) return Answer(false, errors);
            CreateUser(name, password, email, token);
            return Ok(new JsonArray("The user has been saved."));
        }

        public User CreateUser(string name, string password, string email, string googToken = "")
        {
            var start = Data["start"];
            var u = new User { Id = nextId++, Name = name, Password = password, Email = email, GoogToken = googToken,
                Rank = Int(start["rank"]), Credits = Int(start["credits"]), Crystals = Int(start["crystals"]) };
            foreach (var id in start["cards"].AsArray()) Give(u, Int(id), 1);
            AddCrate(u, 10, DateTime.UtcNow);
            Users[name] = u;
            return u;
        }

        JsonObject Edit(User u, string name, string password, string email, string token)
        {
            name ??= ""; password ??= ""; email ??= ""; token ??= "";
            if (token != "" && Users.Values.Any(x => x != u && x.GoogToken == token)) return Fail("goog_token: This value is already in use");
            if (name != "" && Users.TryGetValue(name, out User other) && other != u) return Fail("username: This value is already in use");
            if (email != "" && Users.Values.Any(x => x != u && x.Email.Equals(email, StringComparison.OrdinalIgnoreCase))) return Fail("email: This value is already in use");
            if (password == "" && token == "") return Fail("password: This field cannot be left empty");
            if (name != "") { Users.Remove(u.Name); u.Name = name; Users[name] = u; }
            if (password != "") u.Password = password;
            if (email != "") u.Email = email;
            if (token != "") u.GoogToken = token;
            return Ok(new JsonArray("The user details have been saved."));
        }

        JsonObject HighScores(User u)
        {
            var ordered = Users.Values.OrderByDescending(x => x.Rank).ThenBy(x => x.Id).ToList();
            var top = new JsonArray();
            foreach (var x in ordered.Take(100)) top.Add(new JsonObject { ["username"] = x.Name, ["rank"] = x.Rank });
            return Ok(new JsonObject { ["user_location"] = ordered.IndexOf(u) + 1, ["rank"] = u.Rank, ["msgs"] = top });
        }

        // Player data: stats grow by growth_per_level of the base per level; next_level holds the growth of the next level.
        int MaxLevel => List("levels").Count + 1;
        JsonNode LevelReq(int level) => List("levels")[Math.Min(level, MaxLevel - 1) - 1];
        double Scale(double value, int level) => value * (1 + (double)Data["growth_per_level"] * (level - 1));

        JsonObject CardJson(UserCard c)
        {
            JsonNode def = Def(c);
            string type = (string)def["type"];
            JsonNode req = LevelReq(c.Level);
            bool top = c.Level >= MaxLevel;
            var o = new JsonObject
            {
                ["id"] = c.Id, ["card_id"] = c.CardId, ["amount"] = c.Amount, ["amount_used"] = c.AmountUsed,
                ["amount_total"] = c.AmountTotal, ["level"] = c.Level, ["spaceship_id"] = def["spaceship_id"].DeepClone(),
                ["projectile_id"] = def["projectile_id"].DeepClone(), ["type"] = type.ToLowerInvariant(), ["name"] = def["name"].DeepClone(),
                ["credits_to_upgrade"] = req["credits"].DeepClone()
            };
            var next = new JsonObject { ["cards_to_level_up"] = req["cards"].DeepClone(), ["can_level_up"] = !top && c.Amount >= Int(req["cards"]) };
            JsonNode source = type == "spaceship" ? Find("ships", "ship_index", Int(def["spaceship_id"]))
                : type == "Ability" ? Find("projectiles", "projectile_index", Int(def["projectile_id"])) : null;
            foreach (string k in ShipStats.Concat(ProjectileStats))
            {
                double b = source?[k] == null ? 0 : (double)source[k];
                o[k] = Math.Round(Scale(b, c.Level), 2);
                next[k] = top ? 0 : Math.Round(b * (double)Data["growth_per_level"], 2);
            }
            o["next_level"] = next;
            return o;
        }

        JsonObject UserData(User u)
        {
            var cards = new JsonArray();
            foreach (var c in u.Cards) cards.Add(CardJson(c));
            var crates = new JsonArray();
            foreach (var c in u.Crates)
            {
                double eta = Math.Max(0, Math.Ceiling((c.OpenTime - DateTime.UtcNow).TotalSeconds));
                crates.Add(new JsonObject { ["id"] = c.Id, ["crate_type"] = c.Type, ["status"] = eta > 0 ? "locked" : "ready", ["ETA"] = eta, ["open_time"] = Time(c.OpenTime) });
            }
            var shopCards = List("cards").Where(x => (string)x["type"] != "Currency").ToList();
            int day = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
            var rotating = new JsonArray();
            for (int i = 0; i < 3; i++) rotating.Add(new JsonObject { ["card_id"] = shopCards[(day * 3 + i) % shopCards.Count]["id"].DeepClone() });
            return new JsonObject
            {
                ["created"] = Time(u.Created), ["amount_games_played"] = u.GamesPlayed, ["rank"] = u.Rank,
                ["consecutive_wins"] = u.ConsecutiveWins, ["credits"] = u.Credits, ["crystals"] = u.Crystals,
                ["is_power_user"] = u.IsPowerUser ? 1 : 0, ["user_cards"] = cards, ["crates"] = crates,
                ["game_settings"] = new JsonObject
                {
                    ["game_cards"] = List("cards").DeepClone(), ["rotating_cards"] = rotating,
                    ["crates"] = List("crates").DeepClone(), ["buy_credits_for_crystals"] = List("credit_packs").DeepClone(),
                    ["settings"] = Data["settings"].DeepClone()
                }
            };
        }

        // Fleet and projectiles carry the player's card levels: a ship by its ship card, a projectile by the best ability card firing it.
        JsonArray Fleet(User u)
        {
            var ships = new JsonArray();
            foreach (var def in List("ships"))
            {
                var s = def.DeepClone().AsObject();
                var card = u.Cards.FirstOrDefault(c => (string)Def(c)["type"] == "spaceship" && Int(Def(c)["spaceship_id"]) == Int(def["ship_index"]));
                int level = card?.Level ?? 1;
                foreach (string k in ShipStats) s[k] = k == "max_hp" || k == "max_energy" ? (int)Math.Round(Scale((double)def[k], level)) : Math.Round(Scale((double)def[k], level), 2);
                ships.Add(s);
            }
            return ships;
        }

        JsonArray Projectiles(User u)
        {
            var list = new JsonArray();
            foreach (var def in List("projectiles"))
            {
                var s = def.DeepClone().AsObject();
                int level = u.Cards.Where(c => Int(Def(c)["projectile_id"]) == Int(def["projectile_index"])).Select(c => c.Level).DefaultIfEmpty(1).Max();
                foreach (string k in ProjectileStats) s[k] = Math.Round(Scale((double)def[k], level), 2);
                list.Add(s);
            }
            return list;
        }

        JsonObject JoinQueue(User u)
        {
            int wait = Int(Data["room_wait_seconds"]);
            Rooms.RemoveAll(r => r.Owner == u.Name || (DateTime.UtcNow - r.Created).TotalSeconds > 2 * wait);
            Room room = Rooms.FirstOrDefault();
            string command = "join_room";
            if (room != null) Rooms.Remove(room);
            else
            {
                room = new Room { Name = "room_" + nextId++ + "_" + u.Name, Owner = u.Name, Created = DateTime.UtcNow };
                Rooms.Add(room);
                command = "create_room";
            }
            double eta = command == "create_room" ? wait : 0;
            return Ok(new JsonObject { ["command"] = command, ["room_name"] = room.Name, ["eta"] = eta });
        }

        JsonObject ReportEnd(User u, string opponent, string result, string gameId)
        {
            int old = u.Rank;
            var ranks = new JsonObject { ["old_rank_player1"] = old, ["new_rank_player1"] = old };
            double score = result == "win" ? 1 : result == "loss" ? 0 : result == "draw" ? 0.5 : -1;
            if (score < 0 || gameId == "" || !u.ReportedGames.Add(gameId)) return Answer(false, ranks);
            int other = Users.TryGetValue(opponent, out User o) ? o.Rank : old;
            double expected = 1 / (1 + Math.Pow(10, (other - old) / 400.0));
            int change = (int)Math.Round(Int(Data["elo_k"]) * (score - expected));
            if (score == 1) change = Math.Max(1, change);
            if (score == 0) change = Math.Min(-1, change);
            u.Rank = Math.Max(0, old + change);
            u.GamesPlayed++;
            if (score == 1)
            {
                CountWin(u);
                int type = WinCrateType();
                if (SlotCrates(u) < Int(Data["slot_crates"])) AddCrate(u, type, Hours(type));
            }
            else if (score == 0) u.ConsecutiveWins = 0;
            ranks["new_rank_player1"] = u.Rank;
            return Ok(ranks);
        }

        void CountWin(User u)
        {
            if (++u.ConsecutiveWins < Int(Data["wins_for_crate"]) || u.Crates.Any(c => c.Type == 11)) return;
            u.ConsecutiveWins = 0;
            AddCrate(u, 11, DateTime.UtcNow);
        }

        int WinCrateType()
        {
            var slots = List("crates").Where(c => Int(c["win_weight"]) > 0).ToList();
            int roll = Rng.Next(slots.Sum(c => Int(c["win_weight"])));
            foreach (var c in slots) if ((roll -= Int(c["win_weight"])) < 0) return Int(c["type"]);
            return 1;
        }

        int SlotCrates(User u) => u.Crates.Count(c => c.Type < 10);
        DateTime Hours(int type) => DateTime.UtcNow.AddHours((double)CrateDef(type)["unlock_hours"]);

        Crate AddCrate(User u, int type, DateTime openTime)
        {
            var c = new Crate { Id = nextId++, Type = type, OpenTime = openTime };
            u.Crates.Add(c);
            return c;
        }

        JsonObject OpenCrate(User u, int id, bool early)
        {
            Crate c = u.Crates.Find(x => x.Id == id);
            if (c == null) return Fail("No such crate.");
            JsonNode def = CrateDef(c.Type);
            double hours = (c.OpenTime - DateTime.UtcNow).TotalHours;
            if (hours > 0)
            {
                if (!early || c.Type >= 10) return Fail("The crate is still locked.");
                int cost = (int)Math.Ceiling(hours * Int(def["cost_unlock_per_hour"]));
                if (u.Crystals < cost) return Fail("Not enough crystals.");
                u.Crystals -= cost;
            }
            u.Crates.Remove(c);
            if (c.Type == 10) AddCrate(u, 10, DateTime.UtcNow.AddHours(Int(Data["daily_crate_hours"])));

            var given = new List<(int card, int amount)>();
            int total = Pick(def, "cards_given");
            var pool = List("cards").Where(x => (string)x["type"] != "Currency").Select(x => Int(x["id"])).OrderBy(_ => Rng.Next()).ToList();
            int kinds = Math.Min(Math.Min(total, 1 + total / 4), pool.Count);
            int[] counts = new int[kinds];
            for (int i = 0; i < total; i++) counts[i < kinds ? i : Rng.Next(kinds)]++;
            for (int i = 0; i < kinds; i++) given.Add((pool[i], counts[i]));
            var msgs = new JsonArray();
            void Add(int card, int amount, int used, int level, int count)
            {
                var e = new JsonObject { ["card_id"] = card, ["amount"] = amount, ["amount_used"] = used, ["level"] = level, ["amount_given"] = count };
                msgs.Add(u.IsPowerUser ? e : new JsonArray(e));
            }
            foreach (var (card, amount) in given) { var uc = Give(u, card, amount); Add(card, uc.Amount, uc.AmountUsed, uc.Level, amount); }
            int credits = Pick(def, "credits_given"), crystals = Pick(def, "crystals_given");
            u.Credits += credits; u.Crystals += crystals;
            if (credits > 0) Add(Int(Data["credits_card"]), credits, 0, 1, credits);
            if (crystals > 0) Add(Int(Data["crystals_card"]), crystals, 0, 1, crystals);
            return Ok(msgs);
        }

        UserCard Give(User u, int cardId, int amount)
        {
            var c = u.Card(cardId);
            if (c == null) u.Cards.Add(c = new UserCard { Id = nextId++, CardId = cardId });
            c.Amount += amount;
            c.AmountTotal += amount;
            return c;
        }

        JsonObject Upgrade(User u, int id)
        {
            var c = u.Cards.Find(x => x.Id == id);
            if (c == null) return Fail("No such card.");
            JsonNode req = LevelReq(c.Level);
            int need = Int(req["cards"]), cost = Int(req["credits"]);
            if (c.Level >= MaxLevel) return Fail("The card is at its top level.");
            if (c.Amount < need) return Fail("Not enough cards.");
            if (u.Credits < cost) return Fail("Not enough credits.");
            c.Amount -= need; c.AmountUsed += need; c.Level++; u.Credits -= cost;
            return Ok(CardJson(c));
        }

        JsonObject BuyCrate(User u, int type)
        {
            JsonNode def = CrateDef(type);
            if (def == null || Int(def["crystals_cost"]) <= 0) return Fail("No such crate in the store.");
            if (u.Crystals < Int(def["crystals_cost"])) return Fail("Not enough crystals.");
            u.Crystals -= Int(def["crystals_cost"]);
            return Ok(new JsonObject { ["crate_id"] = AddCrate(u, type, DateTime.UtcNow).Id, ["crystals"] = u.Crystals });
        }

        // Same price as the shop shows: the n-th copy over the current amount costs base * n.
        JsonObject BuyCards(User u, int cardId, int amount)
        {
            JsonNode def = Find("cards", "id", cardId);
            if (def == null || (string)def["type"] == "Currency" || amount <= 0) return Fail("No such card in the store.");
            int current = u.Card(cardId)?.Amount ?? 0, sum = current + amount;
            int cost = (int)(0.5f * Int(def["base_credits_cost"]) * ((1 + sum) * sum - (1 + current) * current));
            if (u.Credits < cost) return Fail("Not enough credits.");
            u.Credits -= cost;
            Give(u, cardId, amount);
            return Ok(new JsonObject { ["card_id"] = cardId, ["amount"] = amount, ["credits"] = u.Credits });
        }

        JsonObject BuyCredits(User u, int credits)
        {
            JsonNode pack = List("credit_packs").FirstOrDefault(x => Int(x["credits"]) == credits);
            if (pack == null) return Fail("No such credits pack.");
            if (u.Crystals < Int(pack["crystals"])) return Fail("Not enough crystals.");
            u.Crystals -= Int(pack["crystals"]);
            u.Credits += credits;
            return Ok(new JsonObject { ["credits"] = u.Credits, ["crystals"] = u.Crystals });
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            var server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("Game server listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
