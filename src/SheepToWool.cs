/*
 * Shows a sheep's wool amount and icon. ConfigSheepToWool writes the number and loads the icon. It
 * can also schedule Hide after one delay, and separately blank the text and count it up from zero
 * after another delay.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class SheepToWool : MonoBehaviour
{
    public TextMeshProUGUI Amount;

    [HideInInspector]
    public Sprite Icon;

    public void ConfigSheepToWool(int amount, string sheep, float secondsToHideText = 0f, float secondsToAnimateText = 0f)
    {
        this.Amount.text = amount.ToString();
        this.Icon = SAssetBundles.LoadEnemyIcon(sheep);

        if(secondsToHideText > 0)
        {
            Invoke("Hide", secondsToHideText);
        }

        if(secondsToAnimateText > 0)
        {
            // Cleared so nothing shows during the wait before the count-up.
            this.Amount.text = string.Empty;
            StartCoroutine(AnimateText(amount, secondsToAnimateText));
        }
    }

    IEnumerator AnimateText(int amount, float secondsToAnimateText)
    {
        yield return new WaitForSeconds(secondsToAnimateText);

        float currentLerpTime = 0;
        float perc = 0.0f;

        // For zero or negative amounts the text stays empty.
        if (amount > 0)
        {
            // perc overshoots 1 on the last pass; Lerp clamps it, so the final text is the full
            // amount.
            while (perc <= 1.0f)
            {
                currentLerpTime += Time.deltaTime;
                // The count-up lasts 0.5 s; for example, amount 200 at 0.125 s gives perc 0.25 and
                // shows 50.
                perc = currentLerpTime / 0.5F;

                // The #### format prints nothing for a value that rounds to 0, so the first frames
                // stay blank.
                this.Amount.text = Mathf.Lerp(0f, amount, perc).ToString("####");
                yield return new WaitForEndOfFrame();
            }
        }

    }

    private void Hide()
    {
        this.Amount.gameObject.SetActive(false);
    }
}
