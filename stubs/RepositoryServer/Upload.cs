// Part of the repository server stand-in: Upload.ashx keeps uploaded files by token.
using System.Linq;

namespace RepositoryServer
{
    public class UploadArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Upload.ashx", call => call.Files.Select(file =>
            {
                var token = ServerState.NewToken();
                call.State.Uploads[token] = file;
                return new { FileName = file.FileName, Token = token };
            }).ToList());
        }

        /// <summary>
        /// The uploaded file a token names; the client sends either the token or
        /// "&lt;token&gt;_&lt;file name&gt;".
        /// </summary>
        public static PostedFile Find(ServerState state, string token)
        {
            if (token == null)
                throw new ServerException("The uploaded file was not found.");
            if (state.Uploads.TryGetValue(token, out var file))
                return file;
            var key = state.Uploads.Keys.FirstOrDefault(k => token.StartsWith(k + "_"));
            return key != null ? state.Uploads[key] : throw new ServerException("The uploaded file was not found.");
        }
    }
}
