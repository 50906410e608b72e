/*
 * Delegate types for request, result and error events; the in modifier lets a handler for a base
 * type serve a derived one.
 */
using PlayFab.SharedModels;

namespace PlayFab.Events
{
    public partial class PlayFabEvents
    {
        public delegate void PlayFabRequestEvent<in TRequest>(TRequest request) where TRequest : PlayFabRequestCommon;
        public delegate void PlayFabResultEvent<in TResult>(TResult result) where TResult : PlayFabResultCommon;
        public delegate void PlayFabErrorEvent(PlayFabRequestCommon request, PlayFabError error);
    }

}
