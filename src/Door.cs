using UnityEngine;
using System.Collections;

public enum ColorDoor { Blue, Green, Red }

public class Door : MonoBehaviour
{
    public SpriteRenderer mainDoor;

    // Fades the door out, then lets balls pass.
    public IEnumerator OpenDoor(float duration)
    {
        yield return Fade(0, duration);
        GetComponent<Collider>().enabled = false;
    }

    public IEnumerator CloseDoor(float duration, ColorDoor color)
    {
        GetComponent<Collider>().enabled = true;
        yield return Fade(1, duration);
    }

    IEnumerator Fade(float alpha, float duration)
    {
        float from = mainDoor.color.a;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, alpha, t / duration));
            yield return null;
        }
        SetAlpha(alpha);
    }

    void SetAlpha(float alpha)
    {
        Color color = mainDoor.color;
        color.a = alpha;
        mainDoor.color = color;
    }
}
