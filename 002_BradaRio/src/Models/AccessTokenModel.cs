/*
 * Holds a token response, mapping the JSON fields access_token, token_type and expires_in onto
 * properties, with ExpiresIn read as an integer.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class AccessTokenModel
    {
        [JsonProperty( "access_token" )]
        public string AccessToken { get; set; }

        [JsonProperty( "token_type" )]
        public string TokenType { get; set; }

        [JsonProperty( "expires_in" )]
        public int ExpiresIn { get; set; }
    }
}
