/*
 * Capture-point progress bar of the HUD. CaptureThePoint's events drive it (through MainUI): a
 * team starting to capture fills the bar in its colour over timeRequireCapture; a team
 * neutralising a captured point drains it over timeStopCaptured; a pause toggle freezes or resumes
 * the run; stop ends the run and empties the bar. SetTeamSide shows which team holds the point
 * (-1: nobody).
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomAutoSlide : MonoBehaviour
{
    /// <summary>The running bar.</summary>
    public Image fillImage;
    /// <summary>Frame showing the colour of the team that holds the point.</summary>
    public Image sideImage;

    public Color colorTeamA = new Color(0f, 0.8352941f, 1f);
    public Color colorTeamB = new Color(1f, 0.30980393f, 0f);
    public Color colorNeutral = new Color(0.5137255f, 0.5137255f, 0.5137255f);

    [HideInInspector]
    public int teamSide = -1;

    float progress;
    /// <summary>Change of progress per second: positive fills, negative drains, 0 stands.</summary>
    float speed;
    bool isPaused;

    void Update()
    {
        if (speed == 0f || isPaused)
        {
            return;
        }
        progress = Mathf.Clamp01(progress + speed * Time.deltaTime);
        if (progress <= 0f || progress >= 1f)
        {
            speed = 0f;
        }
        fillImage.fillAmount = progress;
    }

    /// <summary>The team starts capturing: the bar fills from empty.</summary>
    public void CaptureProgress(int team)
    {
        fillImage.color = TeamColor(team);
        Run(0f, 1f, SGConfigManager.Instance.configCapturePoint.timeRequireCapture);
    }

    /// <summary>The team is neutralising the point held by the other team: the bar drains.</summary>
    public void NeutralProgress(int team)
    {
        fillImage.color = TeamColor(teamSide);
        Run(1f, -1f, SGConfigManager.Instance.configCapturePoint.timeStopCaptured);
    }

    public void TogglePauseProgress()
    {
        isPaused = !isPaused;
    }

    public void StopProgress()
    {
        speed = 0f;
        isPaused = false;
        progress = 0f;
        fillImage.fillAmount = 0f;
    }

    public void SetTeamSide(int team)
    {
        teamSide = team;
        sideImage.color = TeamColor(team);
    }

    void Run(float from, float direction, float duration)
    {
        isPaused = false;
        progress = from;
        fillImage.fillAmount = progress;
        if (duration <= 0f)
        {
            progress = Mathf.Clamp01(from + direction);
            fillImage.fillAmount = progress;
            speed = 0f;
            return;
        }
        speed = direction / duration;
    }

    Color TeamColor(int team)
    {
        if (team == (int)Team.TeamA)
        {
            return colorTeamA;
        }
        if (team == (int)Team.TeamB)
        {
            return colorTeamB;
        }
        return colorNeutral;
    }
}
