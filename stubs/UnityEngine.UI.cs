// Stand-in for Unity's UI package (UnityEngine.UI): components holding what the game sets and reads.
// Nothing is drawn, and the font renderer is not rebuilt: fontSizeUsedForBestFit is a value the scene sets.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public void SetVerticesDirty() { }
    }

    public class TextGenerator
    {
        public int fontSizeUsedForBestFit;
    }

    public class Text : Graphic
    {
        public string text = "";
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
        public TextGenerator cachedTextGenerator = new TextGenerator();
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
        public bool IsActive() => isActiveAndEnabled;
        public abstract void ModifyMesh(VertexHelper vertexHelper);
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        List<UIVertex> stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> vertices)
        {
            vertices.Clear();
            vertices.AddRange(stream);
        }

        public void Clear() => stream.Clear();
        public void AddUIVertexTriangleStream(List<UIVertex> vertices) => stream.AddRange(vertices);
    }
}
