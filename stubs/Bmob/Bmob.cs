// Stand-in for the Bmob cloud backend and its sign-in: a plain local store, not Bmob. The tables
// live in one JSON file, bmob_store.json, under persistentDataPath; a fresh store starts from
// BmobSeed.json beside the program. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using cn.bmob.exception;
using cn.bmob.http;
using cn.bmob.io;
using cn.bmob.response;
using cn.bmob.tools;
using UnityEngine;

namespace cn.bmob.exception
{
    public class BmobException : Exception
    {
        public BmobException(string msg) : base(msg) { }
    }
}

namespace cn.bmob.http
{
    public delegate void BmobCallback<T>(T resp, BmobException exception);
}

namespace cn.bmob.tools
{
    public static class BmobDebug
    {
        private static readonly List<Action<object>> listeners = new List<Action<object>>();
        public static void Register(Action<object> l) { listeners.Add(l); }
        internal static void Log(object msg) { foreach (Action<object> l in listeners.ToArray()) l(msg); }
    }
}

namespace cn.bmob.response
{
    public class CreateCallbackData
    {
        public string objectId { get; set; }
        public string createdAt { get; set; }
    }

    public class UpdateCallbackData
    {
        public string updatedAt { get; set; }
    }

    public class EmptyCallbackData
    {
        public string msg { get; set; }
    }

    public class QueryCallbackData<T>
    {
        public List<T> results { get; set; } = new List<T>();
    }

    /// <summary>An uploaded file: its name and where the store keeps it.</summary>
    public class UploadCallbackData : BmobFile
    {
        public override string ToString() { return "{filename: " + filename + ", url: " + url + "}"; }
    }
}

namespace cn.bmob.io
{
    public interface IBmobWritable
    {
        void readFields(BmobInput input);
        void write(BmobOutput output, bool all);
    }

    public interface IBmobValue<T>
    {
        T Get();
    }

    public class BmobInt : IBmobValue<int>
    {
        private readonly int value;
        public BmobInt(int value) { this.value = value; }
        public int Get() { return value; }
        public static implicit operator BmobInt(int data) { return new BmobInt(data); }
        public override string ToString() { return value.ToString(); }
    }

    /// <summary>The fields of one row, as a writable object gives them.</summary>
    public class BmobOutput
    {
        internal readonly JsonObject data = new JsonObject();

        public void Put(string key, string value) { data[key] = value; }
        public void Put<T>(string key, IBmobValue<T> value) { data[key] = value == null ? null : JsonValue.Create(value.Get()); }
        public void Put<T>(string key, List<T> list) { data[key] = list == null ? null : new JsonArray(list.Select(x => (JsonNode)JsonValue.Create(x)).ToArray()); }

        public void Put(string key, IBmobWritable value)
        {
            if (value == null) { data[key] = null; return; }
            var nested = new BmobOutput();
            value.write(nested, true);
            data[key] = nested.data;
        }
    }

    /// <summary>The fields of one stored row, read back by a writable object.</summary>
    public class BmobInput
    {
        internal readonly JsonObject data;
        internal BmobInput(JsonObject data) { this.data = data; }

        public string getString(string name) { return data[name] is JsonValue v ? v.ToString() : null; }

        public BmobInt getInt(string name)
        {
            return data[name] is JsonValue v && int.TryParse(v.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? new BmobInt(i) : null;
        }

        public List<U> getList<U>(string name)
        {
            return data[name] is JsonArray a ? a.Select(x => x == null ? default(U) : x.GetValue<U>()).ToList() : null;
        }

        public W Get<W>(string name)
        {
            if (!(data[name] is JsonObject o)) return default(W);
            var w = (IBmobWritable)Activator.CreateInstance<W>();
            w.readFields(new BmobInput(o));
            return (W)w;
        }
    }

    public class BmobObject : IBmobWritable
    {
        public virtual void readFields(BmobInput input) { }
        public virtual void write(BmobOutput output, bool all) { }
    }

    /// <summary>A table row; the store sets objectId, createdAt and updatedAt.</summary>
    public class BmobTable : BmobObject
    {
        public string objectId { get; set; }
        public string createdAt { get; set; }
        public string updatedAt { get; set; }

        public override void readFields(BmobInput input)
        {
            objectId = input.getString("objectId");
            createdAt = input.getString("createdAt");
            updatedAt = input.getString("updatedAt");
        }
    }

    public class BmobUser : BmobTable
    {
        public static BmobUser CurrentUser { get; set; }

        public string username { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string sessionToken { get; set; }

        public override void readFields(BmobInput input)
        {
            base.readFields(input);
            username = input.getString("username");
            email = input.getString("email");
            sessionToken = input.getString("sessionToken");
        }

        public override void write(BmobOutput output, bool all)
        {
            base.write(output, all);
            output.Put("username", username);
            output.Put("password", password);
            output.Put("email", email);
        }
    }

    public class BmobFile : IBmobWritable
    {
        public string filename { get; set; }
        public string url { get; set; }

        public virtual void readFields(BmobInput input)
        {
            filename = input.getString("filename");
            url = input.getString("url");
        }

        public virtual void write(BmobOutput output, bool all)
        {
            output.Put("filename", filename);
            output.Put("url", url);
        }
    }

    public class BmobQuery
    {
        internal readonly List<KeyValuePair<string, object>> equals = new List<KeyValuePair<string, object>>();
        internal string orderDescending;
        internal int limit = -1;

        public BmobQuery WhereEqualTo(string column, object value) { equals.Add(new KeyValuePair<string, object>(column, value)); return this; }
        public BmobQuery OrderByDescending(string column) { orderDescending = column; return this; }
        public BmobQuery Limit(int limit) { this.limit = limit; return this; }
    }
}

namespace cn.bmob.api
{
    /// <summary>The backend's client, carried by a scene object; every call answers at once.</summary>
    public class BmobUnity : MonoBehaviour
    {
        private static string StorePath { get { return Path.Combine(Application.persistentDataPath, "bmob_store.json"); } }
        private static string FilesPath { get { return Path.Combine(Application.persistentDataPath, "bmob_files"); } }

        private static JsonObject Load()
        {
            string path = File.Exists(StorePath) ? StorePath : Path.Combine(AppContext.BaseDirectory, "BmobSeed.json");
            return File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
        }

        private static void Save(JsonObject store) { File.WriteAllText(StorePath, store.ToJsonString()); }

        private static JsonArray Table(JsonObject store, string name)
        {
            if (!(store[name] is JsonArray rows)) store[name] = rows = new JsonArray();
            return rows;
        }

        /// <summary>A new row of the table, numbered after the rows it has (1, 2, 3 …), as the cloud table numbered them.</summary>
        private static void Add(JsonObject store, string table, JsonObject row)
        {
            JsonArray rows = Table(store, table);
            row["objectId"] = Guid.NewGuid().ToString("N").Substring(0, 10);
            row["createdAt"] = Now();
            row["updatedAt"] = Now();
            row["num"] = rows.Count + 1;
            rows.Add(row);
        }

        private static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        private static JsonObject Row(IBmobWritable data)
        {
            var output = new BmobOutput();
            data.write(output, false);
            return output.data;
        }

        private static void Merge(JsonObject row, JsonObject changes)
        {
            foreach (KeyValuePair<string, JsonNode> kv in changes.ToList())
                if (kv.Value != null) row[kv.Key] = kv.Value.DeepClone();
            row["updatedAt"] = Now();
        }

        private static T Read<T>(JsonNode row) where T : IBmobWritable, new()
        {
            var t = new T();
            t.readFields(new BmobInput((JsonObject)row));
            return t;
        }

        private static JsonObject Find(JsonObject store, string table, string column, string value)
        {
            return Table(store, table).OfType<JsonObject>().FirstOrDefault(r => r[column]?.ToString() == value);
        }

        private static void Fail<T>(BmobCallback<T> callback, string message)
        {
            BmobDebug.Log("Bmob: " + message);
            callback(default(T), new BmobException(message));
        }

        public void Find<T>(string tablename, BmobQuery query, BmobCallback<QueryCallbackData<T>> callback) where T : BmobTable, new()
        {
            IEnumerable<JsonNode> rows = Table(Load(), tablename).Where(r => query.equals.All(kv => r[kv.Key]?.ToString() == Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            if (query.orderDescending != null) rows = rows.OrderByDescending(r => r[query.orderDescending]?.ToString(), new NumberFirst());
            if (query.limit >= 0) rows = rows.Take(query.limit);
            callback(new QueryCallbackData<T> { results = rows.Select(Read<T>).ToList() }, null);
        }

        public void Create(string tablename, IBmobWritable data, BmobCallback<CreateCallbackData> callback)
        {
            JsonObject store = Load();
            JsonObject row = Row(data);
            Add(store, tablename, row);
            Save(store);
            callback(new CreateCallbackData { objectId = row["objectId"].ToString(), createdAt = row["createdAt"].ToString() }, null);
        }

        public void Update(string tablename, string objectId, IBmobWritable data, BmobCallback<UpdateCallbackData> callback)
        {
            JsonObject store = Load();
            JsonObject row = Find(store, tablename, "objectId", objectId);
            if (row == null) { Fail(callback, "101: object not found for " + objectId); return; }
            Merge(row, Row(data));
            Save(store);
            callback(new UpdateCallbackData { updatedAt = row["updatedAt"].ToString() }, null);
        }

        public void Signup<T>(T user, BmobCallback<T> callback) where T : BmobUser, new()
        {
            JsonObject store = Load();
            if (Find(store, "_User", "username", user.username) != null) { Fail(callback, "202: username '" + user.username + "' already taken."); return; }
            if (user.email != null && Find(store, "_User", "email", user.email) != null) { Fail(callback, "203: email '" + user.email + "' already taken."); return; }
            JsonObject row = Row(user);
            row["sessionToken"] = Guid.NewGuid().ToString("N");
            Add(store, "_User", row);
            Save(store);
            user.readFields(new BmobInput(row));
            BmobUser.CurrentUser = user;
            callback(user, null);
        }

        public void Login<T>(string username, string pwd, BmobCallback<T> callback) where T : BmobUser, new()
        {
            JsonObject row = Find(Load(), "_User", "username", username);
            if (row == null || row["password"]?.ToString() != pwd) { Fail(callback, "101: username or password incorrect."); return; }
            T user = Read<T>(row);
            BmobUser.CurrentUser = user;
            callback(user, null);
        }

        public void UpdateUser(string objectId, BmobUser data, string sessionToken, BmobCallback<UpdateCallbackData> callback)
        {
            JsonObject store = Load();
            JsonObject row = Find(store, "_User", "objectId", objectId);
            if (row == null || row["sessionToken"]?.ToString() != sessionToken) { Fail(callback, "206: user cannot be altered without sessionToken."); return; }
            Merge(row, Row(data));
            Save(store);
            callback(new UpdateCallbackData { updatedAt = row["updatedAt"].ToString() }, null);
        }

        public void Reset(string email, BmobCallback<EmptyCallbackData> callback)
        {
            if (Find(Load(), "_User", "email", email) == null) { Fail(callback, "205: no user found with email '" + email + "'."); return; }
            // No mail is sent here: a known email only gets an "ok" answer, whereas the Bmob
            // service mails a password-reset link to that address.
            callback(new EmptyCallbackData { msg = "ok" }, null);
        }

        public void FileUpload(string localPath, BmobCallback<UploadCallbackData> callback)
        {
            if (!File.Exists(localPath)) { Fail(callback, "file not found: " + localPath); return; }
            Directory.CreateDirectory(FilesPath);
            string name = Path.GetFileName(localPath);
            string target = Path.Combine(FilesPath, name);
            // Bmob stores an uploaded file on its servers and answers with a web address. Here the
            // file is copied into bmob_files under persistentDataPath, url is that local path, and
            // an earlier file of the same name is overwritten.
            File.Copy(localPath, target, true);
            callback(new UploadCallbackData { filename = name, url = target }, null);
        }

        /// <summary>Numbers as numbers, before text; missing values last.</summary>
        private class NumberFirst : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                if (x == null || y == null) return x == y ? 0 : x == null ? -1 : 1;
                bool xn = double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out double dx);
                bool yn = double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out double dy);
                if (xn && yn) return dx.CompareTo(dy);
                return xn == yn ? string.CompareOrdinal(x, y) : xn ? 1 : -1;
            }
        }
    }
}
