using PlayFab.SharedModels;
using System;

namespace PlayFab.AuthenticationModels
{
    /// <summary>
    /// Key for Entity. Entity Keys are used to look up and get a specific entity&#39;s profile.
    /// </summary>
    [Serializable]
    public class EntityKey
    {
        /// <summary>
        /// Unique ID of the entity.
        /// </summary>
        public string Id;
        /// <summary>
        /// Entity type. See https://docs.microsoft.com/en-us/gaming/playfab/features/data/entities/available-built-in-entity-types
        /// </summary>
        public string Type;
    }

    /// <summary>
    /// Retrieves the entity token for an account. Since this API retrieves the entity for the
    /// account, this takes no parameters.
    /// </summary>
    [Serializable]
    public class GetEntityTokenRequest : PlayFabRequestCommon
    {
        /// <summary>
        /// Key of the entity to fetch a token for, using the same Id and Type pair as EntityKey.
        /// </summary>
        public EntityKey Entity;
    }

    /// <summary>
    /// Serializable so the response fields can be round-tripped as plain data.
    /// </summary>
    [Serializable]
    public class GetEntityTokenResponse : PlayFabResultCommon
    {
        /// <summary>
        /// The entity the returned token belongs to. The transport plugin holds the token
        /// separately in its EntityToken property.
        /// </summary>
        public EntityKey Entity;
        /// <summary>
        /// The entity token for an account.
        /// </summary>
        public string EntityToken;
        /// <summary>
        /// The token expiration time for the returned token.
        /// </summary>
        public DateTime? TokenExpiration;
    }
}
