// Stand-in for BoneLib's BoneMenu: pages of elements, each doing what a player's use of it does.
// The host reaches an element by its path of names from Page.Root.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BoneLib.BoneMenu
{
    public class Page
    {
        public static readonly Page Root = new Page();

        // A page, or an element's use, which takes the value the player gives it.
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public Page CreatePage(string name, Color color) => (Page)(_items[name] = new Page());

        public void CreateBool(string name, Color color, bool value, Action<bool> callback)
        {
            _items[name] = (Action<string>)(_ => callback(value = !value));
        }

        public FloatElement CreateFloat(string name, Color color, float value, float increment, float min, float max, Action<float> callback)
        {
            var element = new FloatElement { Value = value };
            _items[name] = (Action<string>)(sign =>
                callback(element.Value = Mathf.Clamp(element.Value + (sign == "-" ? -increment : increment), min, max)));
            return element;
        }

        public void CreateFunction(string name, Color color, Action callback)
        {
            _items[name] = (Action<string>)(_ => callback());
        }

        public void CreateString(string name, Color color, string value, Action<string> callback)
        {
            _items[name] = callback;
        }

        public static void Use(string path, string value)
        {
            object item = Root;
            foreach (string name in path.Split('/'))
                item = ((Page)item)._items[name];
            ((Action<string>)item)(value);
        }
    }

    public class FloatElement
    {
        public float Value { get; set; }
    }
}
