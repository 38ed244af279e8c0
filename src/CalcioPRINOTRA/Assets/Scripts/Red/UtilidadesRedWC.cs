/*
 * Builds the WorldCup section requests: status, match refresh and actions, national team change
 * and pages, round refresh, and the match, round and season rewards. All of them share the static
 * section string. Calls with no extra data use the short GetDatos overload, and the rest build a
 * form.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using PRINOTRA;

public class UtilidadesRedWC{

    /// <summary>
    /// Changing this value redirects every request of the class at once.
    /// </summary>
    static string section = "WorldCup";
    public static IEnumerator GetData (ComunRed.CallbackGen<WorldCup.WorldCupStatus> callback)
    {
        return ComunRed.GetDatos (section, "getData", ComunRed.GetJSONCallback<WorldCup.WorldCupStatus> (callback));
    }

    public static IEnumerator RefreshMatch (ComunRed.CallbackGen<WorldCup.RefreshMatchStatus> callback)
    {
        return ComunRed.GetDatos (section, "refreshMatch", ComunRed.GetJSONCallback<WorldCup.RefreshMatchStatus> (callback));
    }

    public static IEnumerator GetPlayerAction (ComunRed.CallbackGen<WorldCup.PlayerActionStatus> callback)
    {
        return ComunRed.GetDatos (section, "getMatch", ComunRed.GetJSONCallback<WorldCup.PlayerActionStatus> (callback));
    }

    /// <summary>
    /// The actions are serialized to JSON and then encrypted with CryptoManager.GlobalKey, in that
    /// order, before going into acciones. SetPartido in UtilidadesRedRetos sends its JSON
    /// unencrypted. firma is passed as given.
    /// </summary>
    public static IEnumerator SetPlayerAction (int idmatch, Retos.DataSetPartido acciones, string firma, ComunRed.CallbackGen<WorldCup.RefreshMatchStatus> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase ();

        string json = JsonWriter.Serialize (acciones);
		json = CryptoManager.Encrypt(json, CryptoManager.GlobalKey);
        form.AddField ("seccion", section);
        form.AddField ("task", "setMatch");
        form.AddField ("idmatch", idmatch);
        form.AddField ("acciones", json);
        form.AddField ("firma", firma);

        return ComunRed.GetDatos (form, ComunRed.GetJSONCallback<WorldCup.RefreshMatchStatus> (callback));
    }

    /// <summary>
    /// Sends the new team id; the answer is the full WorldCup status, as from GetData.
    /// </summary>
    public static IEnumerator ChangeTeam (int idteam, ComunRed.CallbackGen<WorldCup.WorldCupStatus> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase ();

        form.AddField ("seccion", section);
        form.AddField ("task", "changeNationalTeam");
        form.AddField ("id", idteam);

        return ComunRed.GetDatos (form, ComunRed.GetJSONCallback<WorldCup.WorldCupStatus> (callback));
    }

    /// <summary>
    /// The three reward calls differ only in task, and each hands back the answer as a string.
    /// </summary>
    public static IEnumerator GiveMatchReward (ComunRed.CallbackGen<string> callback)
    {
        return ComunRed.GetDatos (section, "giveMatchReward", ComunRed.GetJSONCallback<string> (callback));
    }

	public static IEnumerator GiveRoundReward (ComunRed.CallbackGen<string> callback)
	{
		return ComunRed.GetDatos (section, "giveRoundReward", ComunRed.GetJSONCallback<string> (callback));	
	}
	
	public static IEnumerator GiveSeasonReward (ComunRed.CallbackGen<string> callback)
	{
		return ComunRed.GetDatos (section, "giveSeasonReward", ComunRed.GetJSONCallback<string> (callback));	
	}
    public static IEnumerator GetNationalTeam (ComunRed.CallbackGen<WorldCup.TeamStatus> callback)
    {
        return ComunRed.GetDatos (section, "getNationalTeam", ComunRed.GetJSONCallback<WorldCup.TeamStatus> (callback));
    }

    /// <summary>
    /// Paged variant under its own task; page goes out unchanged, with no offset like the shop's
    /// page plus one.
    /// </summary>
    public static IEnumerator GetNationalTeam (int page, ComunRed.CallbackGen<WorldCup.TeamStatus> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase ();
        
        form.AddField("seccion", section);
        form.AddField("task", "getNationalTeamOnPage");
        form.AddField("page", page);
        return ComunRed.GetDatos (form, ComunRed.GetJSONCallback<WorldCup.TeamStatus> (callback));
    }

     public static IEnumerator RefreshRound (ComunRed.CallbackGen<WorldCup.RefreshRoundStatus> callback)
    {
        return ComunRed.GetDatos (section, "refreshRound", ComunRed.GetJSONCallback<WorldCup.RefreshRoundStatus> (callback));
    }

}
