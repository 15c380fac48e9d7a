/*
 * Shows one player's score and health bar in that player's color; initialize resets them to a
 * score of 0 and a full bar.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class playerContainerUI : MonoBehaviour
{
    public TextMeshProUGUI score_txt;
    public Image health_bar_fill;

    public void initialize(Color color)
    {
        score_txt.color = color;
        health_bar_fill.color = color;

        score_txt.text = "0";
        health_bar_fill.fillAmount = 1;

    }

    public void update_score_text(int score)
    {
        score_txt.text = score.ToString();

    }

    public void update_fill_bar(int cur_hp, int max_hp)
    {
        // The float cast avoids integer division, so 3 of 4 hp fills 0.75 of the bar instead of 0.
        health_bar_fill.fillAmount = (float)cur_hp / max_hp;
    }
}
