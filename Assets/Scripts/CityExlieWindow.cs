/*
 * Shows a popup built from five start arguments. It fills the position text, then a name and a tip
 * chosen by the type, and wires two buttons: one closes the window, and the other asks
 * CityExlieModel to run MapRevenge and closes when that finishes. Closing always passes the stored
 * callback to CloseUI.
 */
using UnityEngine;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.App;


public class CityExlieWindow : MonoSwitch
{

    private AorButton closeBtn;
    private Text nameText;
    private Text posText;
    private Text tipText;
    private AorButton btn1;
    private AorButton btn2;

    private CallBack callBack;
    private Vector2 pos;

    public override void OnAwake()
    {
        base.OnAwake();

        closeBtn = transform.Find("Close").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        Transform panelTrans = transform.Find("Panel");

        Transform tipTrans = panelTrans.Find("Tip");
        nameText = tipTrans.Find("name").GetComponent<Text>();
        posText = tipTrans.Find("pos").GetComponent<Text>();
        tipText = tipTrans.Find("tip").GetComponent<Text>();

        btn1 = panelTrans.Find("Btn1").GetComponent<AorButton>();
        btn2 = panelTrans.Find("Btn2").GetComponent<AorButton>();
    }

    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapExlieWindow ,callBack);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Arguments are read by position: 0 is the name, 1 is a position string that
        // MapUtils.StrToUV turns into a Vector2, 2 is the attacker uid, 3 is the type enum and 4
        // is the close callback. Index 3 uses a direct cast, so it must hold that boxed enum.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapExlieWindow  );
        string name = args[0] as string;
        pos = MapUtils.StrToUV(args[1] as string);
        string atkUid = args[2] as string;
        CityExlieModel.CityExlieType type = (CityExlieModel.CityExlieType)args[3];
        callBack = args[4] as CallBack;

        posText.text = string.Format("({0})", Lang.get("Common_PositionShow", (int)pos.x, (int)pos.y));

        // For a type other than Role or Sociaty, the name and tip texts are left as they were.
        if (type == CityExlieModel.CityExlieType.Role)
        {
            nameText.text = name;
            tipText.text = Lang.get("City_Exlie_Tip_1");
        }
        else if (type == CityExlieModel.CityExlieType.Sociaty)
        {
            nameText.text = Lang.get("City_Exlie_Name_2");
            tipText.text = Lang.get("City_Exlie_Tip_2", name);
        }

        btn1.onClick.AddListener(delegate
        {
            Close();
        });

        btn2.onClick.AddListener(delegate
        {
            CityExlieModel.Inst.MapRevenge(pos, nameText.text, atkUid, type, () =>
            {
                // The flag is cleared before the null check, so it is reset even when the window
                // is already gone.
                CityExlieModel.Inst.SetInShowCityExlie = false;
                // Unity's == reports a destroyed object as null. If the window was destroyed
                // before MapRevenge finished, only the finish event is dispatched and Close is
                // skipped.
                if (this == null || gameObject == null)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnSpecialWindowFinish);
                    return;
                }
                Close();
            });

        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
