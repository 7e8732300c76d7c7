// Small helpers for the scene setups and prefabs in example/Scenes (what the Unity editor's hierarchy and inspector would hold).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example.Scenes
{
    public static class Build
    {
        /// <summary>Scenes registered through Scene(), for the host's list of known scenes.</summary>
        public static readonly List<string> SceneNames = new List<string>();

        /// <summary>Registers a scene setup with the engine (and remembers its name).</summary>
        public static void Scene(string name, Action setup)
        {
            SceneNames.Add(name);
            Engine.RegisterScene(name, setup);
        }

        /// <summary>A new GameObject at a position, under an optional parent.</summary>
        public static GameObject Obj(string name, Vector3 position = default, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent);
            go.transform.position = position;
            return go;
        }

        /// <summary>A new GameObject with component T, which `set` wires as the inspector would.</summary>
        public static T Add<T>(string name, Vector3 position = default, Transform parent = null, Action<T> set = null) where T : Component
        {
            var c = Obj(name, position, parent).AddComponent<T>();
            set?.Invoke(c);
            return c;
        }

        /// <summary>
        /// An ArcadeBody on go: one box for tiles and hits, and a sprite group holding the sprite, with an animator
        /// playing `clipTable` unless it is null. Children stand at go's position.
        /// </summary>
        public static ArcadeBody Body(GameObject go, Vector2 size, float gravity, string clipTable = null)
        {
            var at = go.transform.position;
            var body = go.AddComponent<ArcadeBody>();
            body.gravity = gravity;
            body.maxVelocity = new Vector3(200f, 300f);
            body.groundMask = Play.GroundMask;
            body.collisionBox = Add<BoxCollisionMask>("CollisionBox", at, go.transform, b => b.size = size);
            body.hitBox = body.collisionBox;
            body.spriteGroup = Obj("SpriteGroup", at, go.transform);
            var sprite = Add<tk2dSprite>("Sprite", at, body.spriteGroup.transform);
            if (clipTable != null)
            {
                body.tk2dSpriteAnimator = sprite.gameObject.AddComponent<tk2dSpriteAnimator>();
                body.tk2dSpriteAnimator.clipTable = clipTable;
            }
            return body;
        }

        /// <summary>A tappable button: a ButtonAdapter with its sprite and a collider of `size`, onUp calling `onUp` as the inspector would wire it.</summary>
        public static ButtonAdapter Button(string name, Vector3 position, Transform parent, Vector2 size, UnityEngine.Events.UnityAction onUp = null)
        {
            var button = Add<ButtonAdapter>(name, position, parent);
            button.gameObject.AddComponent<BoxCollider2D>().size = size;
            Add<tk2dSprite>("Sprite", position, button.transform);
            if (onUp != null) button.onUp.AddListener(onUp);
            return button;
        }

        /// <summary>A text mesh showing `text`.</summary>
        public static tk2dTextMesh Text(string name, string text, Vector3 position = default, Transform parent = null)
            => Add<tk2dTextMesh>(name, position, parent, t => t.text = text);
    }
}
