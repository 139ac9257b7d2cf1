// Stand-in for the Box SDK's client and its managers (Box.V2, Box.V2.Managers): the calls work on the local store (LocalStore.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Box.V2.Auth;
using Box.V2.Config;
using Box.V2.Managers;
using Box.V2.Models;

namespace Box.V2
{
    public class BoxClient
    {
        public BoxClient(BoxConfig boxConfig, OAuthSession authSession = null)
        {
            Config = boxConfig;
            Auth = new AuthRepository(boxConfig, authSession);
            FilesManager = new BoxFilesManager(Auth);
            FoldersManager = new BoxFoldersManager(Auth);
            CollaborationsManager = new BoxCollaborationsManager(Auth);
            UsersManager = new BoxUsersManager(Auth);
        }

        public BoxConfig Config { get; private set; }
        public AuthRepository Auth { get; private set; }
        public BoxFilesManager FilesManager { get; private set; }
        public BoxFoldersManager FoldersManager { get; private set; }
        public BoxCollaborationsManager CollaborationsManager { get; private set; }
        public BoxUsersManager UsersManager { get; private set; }
    }
}

namespace Box.V2.Managers
{
    static class Calls
    {
        /// <summary>Failures come back in the task, as from the service's asynchronous calls.</summary>
        public static Task<T> Run<T>(Func<T> call)
        {
            try { return Task.FromResult(call()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }
    }

    public class BoxFilesManager
    {
        readonly AuthRepository auth;
        internal BoxFilesManager(AuthRepository auth) { this.auth = auth; }

        public Task<Stream> DownloadStreamAsync(string id, TimeSpan? timeout = null)
        {
            return Calls.Run(() => auth.Call<Stream>((data, login) =>
            {
                data.Item(id, login, "file");
                return new MemoryStream(File.ReadAllBytes(LocalStore.ContentPath(id)));
            }));
        }

        public Task<BoxFile> GetInformationAsync(string id)
        {
            return Calls.Run(() => auth.Call((data, login) => (BoxFile)data.ToItem(data.Item(id, login, "file"))));
        }

        public Task<BoxPreflightCheck> PreflightCheck(BoxPreflightCheckRequest preflightCheckRequest)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                data.CheckName(preflightCheckRequest.Parent?.Id ?? "0", preflightCheckRequest.Name, login);
                return new BoxPreflightCheck { Success = true };
            }));
        }

        /// <summary>A file of the same name in the folder is a conflict (409), as with the service.</summary>
        public Task<BoxFile> UploadAsync(BoxFileRequest fileRequest, Stream stream, TimeSpan? timeout = null, bool setStreamPositionToZero = true)
        {
            if (setStreamPositionToZero)
                stream.Position = 0;
            var content = new MemoryStream();
            stream.CopyTo(content);
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var parentId = fileRequest.Parent?.Id ?? "0";
                data.CheckName(parentId, fileRequest.Name, login);
                var item = new StoredItem { Id = data.NewId(), Type = "file", Name = fileRequest.Name, ParentId = parentId, Owner = login, Size = content.Length, ModifiedAt = DateTime.UtcNow };
                Directory.CreateDirectory(Path.GetDirectoryName(LocalStore.ContentPath(item.Id)));
                File.WriteAllBytes(LocalStore.ContentPath(item.Id), content.ToArray());
                data.Items.Add(item);
                return (BoxFile)data.ToItem(item);
            }));
        }

        /// <summary>Deletes the file, its content and its collaborations.</summary>
        public Task<bool> DeleteAsync(string id)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var item = data.Item(id, login, "file");
                data.Items.Remove(item);
                data.Collaborations.RemoveAll(c => c.ItemId == id);
                File.Delete(LocalStore.ContentPath(id));
                return true;
            }));
        }

        public Task<BoxCollection<BoxCollaboration>> GetCollaborationsAsync(string id)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                data.Item(id, login, "file");
                var entries = data.Collaborations.Where(c => c.ItemId == id).Select(data.ToCollaboration).ToList();
                return new BoxCollection<BoxCollaboration> { Entries = entries, TotalCount = entries.Count };
            }));
        }
    }

    public class BoxFoldersManager
    {
        readonly AuthRepository auth;
        internal BoxFoldersManager(AuthRepository auth) { this.auth = auth; }

        public Task<BoxCollection<BoxItem>> GetFolderItemsAsync(string id, int limit, int offset = 0)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var children = data.Children(id, login);
                return new BoxCollection<BoxItem> { Entries = children.Skip(offset).Take(limit).Select(data.ToItem).ToList(), TotalCount = children.Count };
            }));
        }

        public Task<BoxFolder> GetInformationAsync(string id)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var folder = id == "0" ? new BoxFolder { Id = "0", Type = "folder", Name = "All Files" } : (BoxFolder)data.ToItem(data.Item(id, login, "folder"));
                var children = data.Children(id, login);
                folder.ItemCollection = new BoxCollection<BoxItem> { Entries = children.Select(data.ToItem).ToList(), TotalCount = children.Count };
                return folder;
            }));
        }

        public Task<BoxFolder> CreateAsync(BoxFolderRequest folderRequest)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var parentId = folderRequest.Parent?.Id ?? "0";
                data.CheckName(parentId, folderRequest.Name, login);
                var item = new StoredItem { Id = data.NewId(), Type = "folder", Name = folderRequest.Name, ParentId = parentId, Owner = login, ModifiedAt = DateTime.UtcNow };
                data.Items.Add(item);
                var folder = (BoxFolder)data.ToItem(item);
                folder.ItemCollection = new BoxCollection<BoxItem> { Entries = new List<BoxItem>() };
                return folder;
            }));
        }
    }

    public class BoxCollaborationsManager
    {
        readonly AuthRepository auth;
        internal BoxCollaborationsManager(AuthRepository auth) { this.auth = auth; }

        /// <summary>Invites a user (by login) to an item the caller can reach; the invitation is pending until accepted.</summary>
        public Task<BoxCollaboration> AddCollaborationAsync(BoxCollaborationRequest collaborationRequest)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var item = data.Item(collaborationRequest.Item?.Id, login, collaborationRequest.Item?.Type == BoxType.folder ? "folder" : "file");
                var invited = collaborationRequest.AccessibleBy?.Login;
                if (string.IsNullOrWhiteSpace(invited))
                    throw LocalStore.Error(400, "bad_request", "accessible_by is required");
                if (data.Collaborations.Any(c => c.ItemId == item.Id && StoreData.Same(c.AccessibleBy, invited)) || StoreData.Same(item.Owner, invited))
                    throw LocalStore.Error(400, "user_already_collaborator", "User is already a collaborator");
                var collaboration = new StoredCollaboration { Id = data.NewId(), ItemId = item.Id, CreatedBy = login, AccessibleBy = data.User(invited).Login, Role = collaborationRequest.Role ?? "editor", Status = "pending", CreatedAt = DateTime.UtcNow };
                data.Collaborations.Add(collaboration);
                return data.ToCollaboration(collaboration);
            }));
        }

        public Task<BoxCollaboration> GetCollaborationAsync(string collaborationId)
        {
            return Calls.Run(() => auth.Call((data, login) => data.ToCollaboration(Find(data, collaborationId, login))));
        }

        public Task<BoxCollaboration> EditCollaborationAsync(BoxCollaborationRequest collaborationRequest)
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var collaboration = Find(data, collaborationRequest.Id, login);
                if (collaborationRequest.Status != null)
                {
                    if (!StoreData.Same(collaboration.AccessibleBy, login))
                        throw LocalStore.Error(403, "access_denied_insufficient_permissions", "Only the invited user can answer an invitation");
                    collaboration.Status = collaborationRequest.Status;
                }
                if (collaborationRequest.Role != null)
                    collaboration.Role = collaborationRequest.Role;
                return data.ToCollaboration(collaboration);
            }));
        }

        public Task<bool> RemoveCollaborationAsync(string id)
        {
            return Calls.Run(() => auth.Call((data, login) => data.Collaborations.Remove(Find(data, id, login))));
        }

        public Task<BoxCollection<BoxCollaboration>> GetPendingCollaborationAsync()
        {
            return Calls.Run(() => auth.Call((data, login) =>
            {
                var entries = data.Collaborations.Where(c => StoreData.Same(c.AccessibleBy, login) && c.Status == "pending").Select(data.ToCollaboration).ToList();
                return new BoxCollection<BoxCollaboration> { Entries = entries, TotalCount = entries.Count };
            }));
        }

        /// <summary>A collaboration is seen by its creator, the invited user and the item's owner; else 404.</summary>
        static StoredCollaboration Find(StoreData data, string id, string login)
        {
            var collaboration = data.Collaborations.Find(c => c.Id == id);
            if (collaboration == null || !(StoreData.Same(collaboration.CreatedBy, login) || StoreData.Same(collaboration.AccessibleBy, login)
                || data.Items.Any(i => i.Id == collaboration.ItemId && StoreData.Same(i.Owner, login))))
                throw LocalStore.Error(404, "not_found", "Not Found");
            return collaboration;
        }
    }

    public class BoxUsersManager
    {
        readonly AuthRepository auth;
        internal BoxUsersManager(AuthRepository auth) { this.auth = auth; }

        public Task<BoxUser> GetCurrentUserInformationAsync()
        {
            return Calls.Run(() => auth.Call((data, login) => data.ToUser(login)));
        }
    }
}
