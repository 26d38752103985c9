/*
 * Takes a team name, checks that every character has a glyph in the input label's bitmap font, and
 * asks the game client to create the team. On an OK response it resets the saved world map cursor
 * to stage 10, level 0, and saves it. It then passes the name to the callback given to Show and
 * hides itself. Show must run before CreateTeam so the team type and callback are set.
 */
using UnityEngine;
using LitJson;

public class CreateTeamNameWidget : MonoBehaviour
{
    public delegate void CloseCallbackType(string teamName);

    public UILabel labelTeamNameLength;
    public UIInput inputTeamName;
    int _teamType;
    CreateTeamNameWidget.CloseCallbackType _callback;

    // widget event Handler

    void Start()
    {
        labelTeamNameLength.text = string.Format(Localizer.LT("code.createteamnamewidget.cs.2"), Core.BalanceManager.getTeamParameter().minTeamNameLength, Core.BalanceManager.getTeamParameter().maxTeamNameLength);
    }

    public void Show(int teamType, CreateTeamNameWidget.CloseCallbackType callback)
    {
        _teamType = teamType;
        _callback = callback;
        gameObject.SetActive(true);
    }

    void CreateTeam()
    {
        string teamName = inputTeamName.text;

        for (int i = 0; i < teamName.Length; i++)
        {
            char c = teamName[i];

            // A character the font cannot draw rejects the name with an error notice, and no
            // request is sent.
            if (inputTeamName.label.font.bmFont.GetGlyph(c) == null)
            {
                NoticeWindow.Show(Localizer.LT("code.createteamnamewidget.cs.1"), NoticeWindow.NoticeType.Error);
                return;
            }
        }

        GameRequestCallback callback = delegate(ResponseType responseType, JsonData data)
        {
            if (responseType == ResponseType.OK)
            {
                LocalSaveData.WorldMapCursor.StageId = 10;
                LocalSaveData.WorldMapCursor.LevelIdx = 0;
                LocalSaveData.SaveWorldMapCursor();

                _callback(teamName);
                Close();
                return true;
            }
            else
            {
                // Non-OK responses leave the widget open and the callback uncalled.
                return false;
            }
        };

        GameClient.Instance.CreateTeam(teamName, _teamType, callback);
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
}
