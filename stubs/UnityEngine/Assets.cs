// Stand-in for the Unity engine's assets (TextAsset, Texture, Texture2D, Sprite, AudioClip) and
// built-in components (Camera, Animation, Animator, Collider, BoxCollider). Nothing is drawn,
// played or simulated: textures are blank and animations take no time.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(new byte[0])
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        internal int widthField;
        internal int heightField;

        public int width { get { return widthField; } }
        public int height { get { return heightField; } }
    }

    // Blank: no pixels are kept.
    public class Texture2D : Texture
    {
        Texture2D() : this(0, 0)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            widthField = width;
            heightField = height;
        }

        // There is no screen to read from.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        internal Texture2D textureField;

        Sprite()
        {
        }

        public Texture2D texture { get { return textureField; } }
    }

    // An orthographic camera over the 720x1280 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;

        // Enabled cameras on active objects.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> result = new List<Camera>();
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled)
                    {
                        result.Add(c);
                    }
                }
                return result.ToArray();
            }
        }

        // Screen pixels to world: the screen centre is the camera's position and the half height
        // spans orthographicSize world units.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            float x = (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            float y = (p.y / Screen.height * 2f - 1f) * orthographicSize;
            return transform.TransformPoint(new Vector3(x, y, p.z));
        }
    }

    // Plays for no time: isPlaying is true only in the frame Play was called.
    public class Animation : Behaviour
    {
        int playFrame = -1;

        public bool isPlaying { get { return playFrame == Time.frameCount; } }

        public bool Play()
        {
            playFrame = Time.frameCount;
            return true;
        }

        public bool Play(string animation)
        {
            return Play();
        }
    }

    // Keeps the state and parameter values it is given.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        string state;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return integers.TryGetValue(name, out value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }
}
