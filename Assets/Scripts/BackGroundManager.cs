/*
 * Schedules a repeating reminder notification when the app is paused. On resume it cancels that
 * notification, fetches the server time and then credits offline progress. Start gathers numbered
 * localized strings into param. On resume the special attack cooldown is reduced by the elapsed
 * time. If the absence passed the notification start threshold, gold is awarded per elapsed
 * interval and shown in a dialog. The object survives scene loads, so these pause callbacks keep
 * firing.
 */
using UnityEngine;
using System.Text;

public class BackGroundManager : MonoBehaviour
{
    string param = string.Empty;

    private bool isInit;
    int intervalCalc = 0;
    static int notifyCnt = 0;
    double backgroundSpeed = 0.0;
    /// <summary>
    /// Static so the ID drawn on pause is still known when the app resumes and the notification is
    /// cancelled.
    /// </summary>
    static int rndNotifyID;
    public bool isCalced = false;

    void Start()
    {
        GameObject.DontDestroyOnLoad(gameObject);
        int langIndex = 0;

        StringBuilder sb = new StringBuilder();
        string[] keys = { "mes_statusbar_",
                         "mes_title_",
                         "mes_subtitle_" };

        for( var j = 0 ; j < keys.Length ; j++ )
        {
            langIndex=0;
            // Keys are numbered from 0 upward, and collection for a prefix stops at the first
            // index whose text is empty, so a gap ends the sequence; entries 0 and 1 give
            // "mes_title_0:…,mes_title_1:…,".
            while( VelriNex.App.GetLang( keys[j] + langIndex ) != string.Empty )
            {
                sb.Append( keys[j] + langIndex + ":" + VelriNex.App.GetLang( keys[j] + langIndex ) + "," );
                langIndex++;
            }
        }
        param = sb.ToString();

        isInit = false;
    }


    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause:" + pauseStatus);

        long startTime = 0;
        // Both settings come from localized text, and a missing or non-numeric value leaves 0.
        long.TryParse(VelriNex.App.GetLang("notification_start_time"), out startTime);
        long interval = 0;
        long.TryParse(VelriNex.App.GetLang("repeating_interval"), out interval);


        if( pauseStatus)
        {
            Debug.Log("resumeTimer:" + VelriNex.App.oldResumeTimer);
            // A fresh random ID is drawn on each pause, and the static field lets the resume
            // branch cancel exactly this notification.
            rndNotifyID = Random.Range(0, 0xffff);
            Color32 orange = new Color32((byte)0xff, (byte)0x44, (byte)0x44, byte.MaxValue);

            Debug.Log("Send LocalNotification:" + rndNotifyID );
            LocalNotification.SendRepeatingNotification(
              rndNotifyID,
              startTime,
              interval,
              VelriNex.App.GetLang("mes_title_0"),
              VelriNex.App.GetLang("mes_subtitle_0"),
              orange,
              true,
              true,
              true,
              ""
              );
        }
        else
        {
            Debug.Log("Cancel LocalNotification:" + rndNotifyID );
            LocalNotification.CancelNotification(rndNotifyID);

            // The offline calculation runs only when the server time request reports success; a
            // failed request skips it entirely.
            StartCoroutine( ServerManager.instance.GetNowTime( ( res ) =>
                {
                    if( res )
                    {
                        OnBackGroundCalc();
                    }
            } ) );

            TapjoyLib.instance.GetTapPoints();
        }
    }

    private void OnBackGroundCalc()
    {
        // 初回の計算はしない
        if( VelriNex.App.oldResumeTimer <= 0 ) { return; }

        long now = VelriNex.App.oldResumeTimer;
        long.TryParse(ServerManager.instance.time, out now);

        Debug.Log("now:" + now + "\nold:" + VelriNex.App.oldResumeTimer + "\n");
        Debug.Log("cooltimeが:" + VelriNex.App.spAttackTimer + "から" + (VelriNex.App.spAttackTimer - Mathf.Abs(now - VelriNex.App.oldResumeTimer)));
        // Elapsed time is taken as an absolute value, so a server time behind the stored time
        // still counts the cooldown down; the result is then floored at zero.
        VelriNex.App.spAttackTimer -= Mathf.Abs( now - VelriNex.App.oldResumeTimer);
        if( VelriNex.App.spAttackTimer <= 0.0f )
        {
            VelriNex.App.spAttackTimer = 0.0f;
        }

        long startTime = 0;
        long.TryParse(VelriNex.App.GetLang("notification_start_time"), out startTime);
        long interval = 0;
        long.TryParse(VelriNex.App.GetLang("repeating_interval"), out interval);
        // Absences shorter than the notification start time earn no gold.
        if( Mathf.Abs((float)(now - VelriNex.App.oldResumeTimer)) < startTime )
        {
            return;
        }

        //経過時間から獲得金貨を計算する
        long extraIntervals = (long)Mathf.Abs((float)(now - VelriNex.App.oldResumeTimer)) / interval - 1;
        // Example: 7200 elapsed with an interval of 3600 gives 2 - 1 = 1, so the payout is enemy
        // gold times 2; the clamp guarantees at least one payout.
        if( extraIntervals < 0 ) { extraIntervals = 0; }
        var calcGold = VelriNex.Calc.GetEnemyGold(VelriNex.App.floor) * ( extraIntervals + 1 );
        if( calcGold > 0 )
        {
            VelriNex.App.AddProd( calcGold );

            // The dialog only informs; its callback does nothing.
            DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
            DialogManager.instance.ShowSubmitDialog(string.Format(VelriNex.App.GetLang("get_prod_mes"), NumberUtility.FormatUnit(calcGold, 2, false)), (res) =>
            {
            });
        }
    }
}
