// Stand-in for the Box content service behind the Box SDK (Box.V2): the server's side of the data, kept in a local folder.
// The folder is named by the environment variable BOX_STORE_DIR; without it, <LocalApplicationData>/BoxLocalStore is used.
// It holds store.json (users, issued tokens, files, folders, collaborations) and content/<file id> (the file bodies).
// Every user has an own root folder "0"; files shared with a user through a collaboration (not rejected) are listed in that root too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Box.V2.Exceptions;
using Box.V2.Models;
using Newtonsoft.Json;

namespace Box.V2
{
    internal class StoredUser { public string Id, Login, Name; }
    internal class StoredToken { public string AccessToken, RefreshToken, Login; public DateTime ExpiresAt; }
    internal class StoredItem { public string Id, Type, Name, ParentId, Owner; public long Size; public DateTime ModifiedAt; }
    internal class StoredCollaboration { public string Id, ItemId, CreatedBy, AccessibleBy, Role, Status; public DateTime CreatedAt; }

    internal class StoreData
    {
        public int NextId = 1;
        public List<StoredUser> Users = new List<StoredUser>();
        public List<StoredToken> Tokens = new List<StoredToken>();
        public List<StoredItem> Items = new List<StoredItem>();
        public List<StoredCollaboration> Collaborations = new List<StoredCollaboration>();

        public string NewId() { return (NextId++).ToString(); }

        public StoredUser User(string login)
        {
            var user = Users.Find(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                user = new StoredUser { Id = NewId(), Login = login, Name = login };
                Users.Add(user);
            }
            return user;
        }

        public StoredToken Issue(string login)
        {
            var token = new StoredToken { AccessToken = Guid.NewGuid().ToString("N"), RefreshToken = Guid.NewGuid().ToString("N"), Login = login, ExpiresAt = DateTime.UtcNow.AddSeconds(LocalStore.TokenLifetime) };
            Tokens.Add(token);
            return token;
        }

        /// <summary>The item if the user owns it or it is shared with the user; else 404.</summary>
        public StoredItem Item(string id, string login, string type)
        {
            var item = Items.Find(i => i.Id == id && i.Type == type);
            if (item == null || !(Same(item.Owner, login) || Collaborations.Any(c => c.ItemId == id && Same(c.AccessibleBy, login) && c.Status != "rejected")))
                throw LocalStore.Error(404, "not_found", "Not Found");
            return item;
        }

        public List<StoredItem> Children(string folderId, string login)
        {
            if (folderId != "0")
                Item(folderId, login, "folder");
            var items = Items.Where(i => i.ParentId == folderId && (folderId != "0" || Same(i.Owner, login))).ToList();
            if (folderId == "0")
                items.AddRange(Items.Where(i => !Same(i.Owner, login) && Collaborations.Any(c => c.ItemId == i.Id && Same(c.AccessibleBy, login) && c.Status != "rejected")));
            return items;
        }

        public void CheckName(string parentId, string name, string login)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw LocalStore.Error(400, "bad_request", "Name is required");
            var existing = Children(parentId, login).Find(i => Same(i.Owner, login) && string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
                throw LocalStore.Error(409, "item_name_in_use", "Item with the same name already exists");
        }

        public static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        public BoxUser ToUser(string login)
        {
            var user = User(login);
            return new BoxUser { Id = user.Id, Type = "user", Name = user.Name, Login = user.Login };
        }

        public BoxItem ToItem(StoredItem item)
        {
            BoxItem result = item.Type == "folder" ? (BoxItem)new BoxFolder() : new BoxFile();
            result.Id = item.Id;
            result.Type = item.Type;
            result.Name = item.Name;
            result.Size = item.Size;
            result.ModifiedAt = item.ModifiedAt;
            result.Parent = new BoxFolder { Id = item.ParentId, Type = "folder" };
            var path = new List<BoxFolder>();
            for (var parent = Items.Find(i => i.Id == item.ParentId); parent != null; parent = Items.Find(i => i.Id == parent.ParentId))
                path.Insert(0, new BoxFolder { Id = parent.Id, Type = "folder", Name = parent.Name });
            path.Insert(0, new BoxFolder { Id = "0", Type = "folder", Name = "All Files" });
            result.PathCollection = new BoxCollection<BoxFolder> { Entries = path, TotalCount = path.Count };
            return result;
        }

        public BoxCollaboration ToCollaboration(StoredCollaboration collaboration)
        {
            var item = Items.Find(i => i.Id == collaboration.ItemId);
            return new BoxCollaboration
            {
                Id = collaboration.Id,
                Type = "collaboration",
                Item = item == null ? null : ToItem(item),
                CreatedBy = ToUser(collaboration.CreatedBy),
                AccessibleBy = ToUser(collaboration.AccessibleBy),
                Role = collaboration.Role,
                Status = collaboration.Status,
                CreatedAt = collaboration.CreatedAt,
            };
        }
    }

    internal static class LocalStore
    {
        public const int TokenLifetime = 3600;
        static readonly object sync = new object();

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("BOX_STORE_DIR");
                if (string.IsNullOrWhiteSpace(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BoxLocalStore");
                return folder;
            }
        }

        public static string ContentPath(string fileId) { return Path.Combine(Folder, "content", fileId); }

        /// <summary>Loads the store, runs the action and saves the store when the action succeeds.</summary>
        public static T Run<T>(Func<StoreData, T> action)
        {
            lock (sync)
            {
                var file = Path.Combine(Folder, "store.json");
                var data = File.Exists(file) ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(file)) : new StoreData();
                var result = action(data);
                Directory.CreateDirectory(Path.Combine(Folder, "content"));
                File.WriteAllText(file, JsonConvert.SerializeObject(data, Formatting.Indented));
                return result;
            }
        }

        /// <summary>Errors carry the JSON error body of the service as their message.</summary>
        public static BoxException Error(int status, string code, string message)
        {
            return new BoxException(JsonConvert.SerializeObject(new { type = "error", status, code, message })) { Status = status };
        }
    }
}
