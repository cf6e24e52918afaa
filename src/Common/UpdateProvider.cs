using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elravan.Common
{
    /// <summary>
    /// Runs work on the engine's update ticks: a queued action once on the next tick, a permanent
    /// one on every tick.
    /// </summary>
    public class UpdateProvider : MonoBehaviour
    {
        private static UpdateProvider _instance;
        private List<Action> _queued = new List<Action>();
        private readonly List<Action> _permanent = new List<Action>();

        /// <summary>
        /// Made on first use, on its own GameObject.
        /// </summary>
        public static UpdateProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("UpdateProvider").AddComponent<UpdateProvider>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The same action queued twice before a tick runs once on it.
        /// </summary>
        public void SubscribeUpdate(Action action, bool permanent)
        {
            var list = permanent ? _permanent : _queued;
            if (!list.Contains(action))
            {
                list.Add(action);
            }
        }

        /// <summary>
        /// Called by the engine every frame. Actions queued while it runs wait for the next tick.
        /// </summary>
        public void Update()
        {
            var queued = _queued;
            _queued = new List<Action>();
            foreach (var action in queued)
            {
                action();
            }
            foreach (var action in new List<Action>(_permanent))
            {
                action();
            }
        }
    }
}
