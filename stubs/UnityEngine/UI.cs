// Stand-in for the Unity engine (UnityEngine), written for this project: holds values, draws nothing. UI, events and the social platform.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }

        internal UnityEvent Copy()
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            e.listeners.AddRange(listeners);
            return e;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Every call invokes onClick here, unlike Unity's Button, which first checks the pointer
        /// button and that the button is active and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => onClick.Invoke();

        public class ButtonClickedEvent : Events.UnityEvent
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        static readonly OrderedDictionary<string, long> scores = new OrderedDictionary<string, long>();

        public static ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = scores.TryGetValue(board, out long best) ? Math.Max(best, score) : score;
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            string kept = string.Join(", ", scores.Select(s => s.Key + " " + s.Value));
            Host.Log("leaderboard: " + (scores.Count == 0 ? "no scores" : kept));
        }

        internal static void Clear()
        {
            scores.Clear();
            user.signedIn = false;
        }

        sealed class LocalUser : ILocalUser
        {
            internal bool signedIn;

            public bool authenticated => signedIn;

            public void Authenticate(Action<bool> callback)
            {
                signedIn = true;
                callback?.Invoke(true);
            }
        }
    }
}
