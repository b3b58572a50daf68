// Stands in for the app's PHP scripts: the sessions and keyframes come from data/sessions.json,
// users live in memory. Answers use the app's text format: errors[errordatasplit]data, rows
// joined by [nr], pairs by [nc], key and value by [nv].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

internal class SessionRecord
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string HrName { get; set; }
    public bool ReqPremium { get; set; }
    public string Category { get; set; }
    public int OrderInCategory { get; set; }
    public int Length { get; set; }
    public string AudioUrl { get; set; }
    public string LocalAudioUrl { get; set; }
    public int AudioPieces { get; set; }
    public string Kaleidoscope { get; set; }
    public string Modified { get; set; }
    public string Created { get; set; }
    public KeyframeRecord[] Keyframes { get; set; }
}

internal class KeyframeRecord
{
    public double Time { get; set; }
    public double Frequency { get; set; }
}

internal class Scripts
{
    static readonly string[] Markers = { "[nr]", "[nc]", "[nv]", "[errordatasplit]" };

    class User
    {
        public int Id;
        public string Email;
        public string Password;
        public bool IsPremium;
        public string Modified;
        public string Created;
    }

    readonly List<string> sessionRows = new List<string>();
    readonly Dictionary<string, List<string>> keyframeRows = new Dictionary<string, List<string>>();
    readonly List<User> users = new List<User>();

    public Scripts(string dataFolder)
    {
        SessionRecord[] sessions = JsonSerializer.Deserialize<SessionRecord[]>(File.ReadAllText(Path.Combine(dataFolder, "sessions.json")));
        foreach (SessionRecord s in sessions)
        {
            // The size is that of the real bundle, so the app's download size matches it.
            long audioSize = new FileInfo(Path.Combine(dataFolder, "files", "Android", s.AudioUrl)).Length;
            string kaleidoscope = File.ReadAllText(Path.Combine(dataFolder, s.Kaleidoscope)).Trim();
            sessionRows.Add(Row(
                "i_id", Number(s.Id), "s_name", s.Name, "s_hr_name", s.HrName, "b_req_premium", s.ReqPremium ? "1" : "0",
                "s_category", s.Category, "i_order_in_category", Number(s.OrderInCategory), "i_length", Number(s.Length),
                "i_no_keyframes", Number(s.Keyframes.Length), "s_audio_url", s.AudioUrl, "s_local_audio_url", s.LocalAudioUrl,
                "i_audio_size", Number(audioSize), "i_audio_pieces", Number(s.AudioPieces), "s_kaleidoscope_json", kaleidoscope,
                "d_modified", s.Modified, "d_created", s.Created));
            List<string> rows = new List<string>();
            foreach (KeyframeRecord k in s.Keyframes)
                rows.Add(Row("f_time", Number(k.Time), "f_frequency", Number(k.Frequency)));
            keyframeRows[Number(s.Id)] = rows;
        }
    }

    public string Run(string script, Dictionary<string, string> fields)
    {
        switch (script)
        {
            case "check_connection.php":
                return Answer(new List<string>());
            case "load_sessions.php":
                return Answer(sessionRows);
            case "load_keyframes.php":
                return LoadKeyframes(Field(fields, "i_session_id"));
            case "register.php":
                return Register(Field(fields, "s_email"), Field(fields, "s_password"));
            case "login.php":
                return Login(Field(fields, "s_email"), Field(fields, "s_password"));
            case "set_premium.php":
                return SetPremium(Field(fields, "i_id"));
            default:
                return Error("Unexpected error, please try again later", "No script named " + Clean(script));
        }
    }

    string LoadKeyframes(string sessionId)
    {
        if (!keyframeRows.TryGetValue(sessionId, out List<string> rows))
            return Error("Could not load this session, please try again later", "load_keyframes.php: no session with i_session_id '" + Clean(sessionId) + "'");
        return Answer(rows);
    }

    string Register(string email, string password)
    {
        if (email.Length == 0 || password.Length == 0)
            return Error("Please enter your email address and password", "register.php: s_email or s_password is empty");
        if (Clean(email) != email || Clean(password) != password)
            return Error("Email address and password may not contain [ or ]", "register.php: brackets in s_email or s_password");
        lock (users)
        {
            if (FindByEmail(email) != null)
                return Error("An account with this email address already exists", "register.php: email already registered");
            string now = Now();
            User user = new User { Id = users.Count + 1, Email = email, Password = password, Modified = now, Created = now };
            users.Add(user);
            return Answer(new List<string> { UserRow(user) });
        }
    }

    string Login(string email, string password)
    {
        lock (users)
        {
            User user = FindByEmail(email);
            if (user == null)
                return Error("Incorrect email address or password", "login.php: unknown email");
            if (user.Password != password)
                return Error("Incorrect email address or password", "login.php: wrong password");
            return Answer(new List<string> { UserRow(user) });
        }
    }

    string SetPremium(string userId)
    {
        lock (users)
        {
            User user = users.Find(u => Number(u.Id) == userId);
            if (user == null)
                return Error("Could not find your account, please log in again", "set_premium.php: no user with i_id '" + Clean(userId) + "'");
            user.IsPremium = true;
            user.Modified = Now();
            return Answer(new List<string> { UserRow(user) });
        }
    }

    User FindByEmail(string email)
    {
        return users.Find(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
    }

    static string UserRow(User user)
    {
        return Row("i_id", Number(user.Id), "s_email", user.Email, "b_is_fb", "0", "b_is_premium", user.IsPremium ? "1" : "0",
            "d_modified", user.Modified, "d_created", user.Created);
    }

    static string Field(Dictionary<string, string> fields, string key)
    {
        return fields.TryGetValue(key, out string value) ? value : string.Empty;
    }

    static string Now()
    {
        return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    static string Number(double value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Makes text echoed from a request safe to put in an answer.</summary>
    static string Clean(string text)
    {
        return text.Replace('[', '(').Replace(']', ')');
    }

    static string Row(params string[] keysAndValues)
    {
        StringBuilder row = new StringBuilder();
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            foreach (string marker in Markers)
            {
                if (keysAndValues[i + 1].Contains(marker))
                    throw new InvalidOperationException(keysAndValues[i] + " contains " + marker);
            }
            row.Append(i == 0 ? "" : "[nc]").Append(keysAndValues[i]).Append("[nv]").Append(keysAndValues[i + 1]);
        }
        return row.ToString();
    }

    static string Answer(List<string> rows)
    {
        return "no_errors[errordatasplit]" + (rows.Count == 0 ? "no_data" : string.Join("[nr]", rows));
    }

    static string Error(string userError, string devError)
    {
        return Row("user_error", userError, "dev_error", devError) + "[errordatasplit]no_data";
    }
}
