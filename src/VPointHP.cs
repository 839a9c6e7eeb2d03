/*
 * One HP point that shows exactly one of three states. Each setter turns on one image and turns
 * off the other two.
 */
using UnityEngine;

public class VPointHP : MonoBehaviour
{
    public GameObject FullImage;
    public GameObject EmptyImage;
    public GameObject LockImage;

    public void SetFullImage()
    {
        FullImage.SetActive(true);
        EmptyImage.SetActive(false);
        LockImage.SetActive(false);
    }

    public void SetEmptyImage()
    {
        FullImage.SetActive(false);
        EmptyImage.SetActive(true);
        LockImage.SetActive(false);
    }

    public void SetLockImage()
    {
        FullImage.SetActive(false);
        EmptyImage.SetActive(false);
        LockImage.SetActive(true);
    }
}
