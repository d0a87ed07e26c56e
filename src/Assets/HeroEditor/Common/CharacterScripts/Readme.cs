/*
 * Unity asset that holds an icon, a title, a flag named loadedLayout and an array of serializable
 * sections, each with a heading, text, link text and URL.
 */
using System;
using UnityEngine;

namespace Assets.HeroEditor.Common.CharacterScripts
{
    /// <summary>
    /// User readme ScriptableObject.
    /// </summary>
    public class Readme : ScriptableObject
    {
        public Texture2D icon;
        public string title;
        public Section[] sections;
        public bool loadedLayout;

        [Serializable]
        public class Section
        {
            public string heading, text, linkText, url;
        }
    }
}
