/*
 * Maps a token response's snake_case names onto properties; ExpiresIn stays a string, so callers
 * must parse it before doing arithmetic.
 */
using Newtonsoft.Json;

namespace CommonWebApiLibrary.Model.ResponseInfo
{
    public class AuthorizationInfo
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public string ExpiresIn { get; set; }
    }
}
