/*
 * Pressure button that drives a set of Door components while a Player-tagged collider is on it,
 * swapping between a pressed and an idle sprite. Blue and green buttons open their doors on enter,
 * and red ones close them. Only blue closes its doors again on exit, so green doors stay open and
 * red ones stay shut. When the button is selected in the editor, it draws lines to each linked
 * door in the button's colour.
 */
using UnityEngine;

public class ButtonDoor : MonoBehaviour
{
    public Door[] door;
    public GameObject activeButton;
    public GameObject passiveButton;
    public ColorDoor colorDoor;
    public bool recoloredDoor = true;

    public float durationOpen = 0;
    public float durationClose = 0;

    AudioSource buttonDoorAudioSource;

    void Start()
    {
        buttonDoorAudioSource = GetComponent<AudioSource>();
        activeButton.SetActive(false);
        passiveButton.SetActive(true);
        // Gives each door the pressed sprite's colour, so the link between a button and its doors
        // is visible.
        if (recoloredDoor)
        {
            for (int i = 0; i < door.Length; i++)
            {
                door[i].mainDoor.color = activeButton.GetComponent<SpriteRenderer>().color;
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            activeButton.SetActive(true);
            passiveButton.SetActive(false);
            buttonDoorAudioSource.PlayOneShot(buttonDoorAudioSource.clip);
            for (int i = 0; i < door.Length; i++)
            {
                switch (colorDoor)
                {
                    case ColorDoor.Blue:
                    case ColorDoor.Green:
                        // Cancels any open or close still running on that door, so two coroutines
                        // never move it at once.
                        door[i].StopAllCoroutines();
                        door[i].StartCoroutine(door[i].OpenDoor(durationOpen));
                        break;
                    case ColorDoor.Red:
                        door[i].StopAllCoroutines();
                        door[i].StartCoroutine(door[i].CloseDoor(durationClose, colorDoor));
                        break;
                }
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            activeButton.SetActive(false);
            passiveButton.SetActive(true);
            for (int i = 0; i < door.Length; i++)
            {
                switch (colorDoor)
                {
                    case ColorDoor.Blue:
                        door[i].StopAllCoroutines();
                        door[i].StartCoroutine(door[i].CloseDoor(durationClose, colorDoor));
                        break;
                    // Red doors stay closed after the player leaves.
                    case ColorDoor.Red:
                        break;
                }
            }
        }
    }

    public void OnDrawGizmosSelected()
    {
        switch (colorDoor)
        {
            case ColorDoor.Green:
                Gizmos.color = Color.green;
                break;
            case ColorDoor.Blue:
                Gizmos.color = Color.blue;
                break;
            case ColorDoor.Red:
                Gizmos.color = Color.red;
                break;
        }
        if (door.Length > 0)
        {
            for (int i = 0; i < door.Length; i++)
            {
                // Skips empty array slots, so a partly filled list in the inspector does not
                // throw.
                if (door[i])
                {
                    Gizmos.DrawLine(transform.position, door[i].transform.position);
                }
            }
        }
    }
}
