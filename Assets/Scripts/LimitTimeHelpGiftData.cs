/*
 * Parses the push gift's state from the server's nested ErlArray messages and holds it. Init reads
 * the full opening message: state flag, name, icon, end time, then a nested block with role path,
 * delay and the activity info array. ActiveNextItme is shared by both push entry points and
 * re-reads only the state and activity info. Name, icon, end time and title path therefore keep
 * their values from Init, and the award list in the push's second element is shown whatever the
 * state.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class LimitTimeHelpGiftData
{
    private bool mState;
    private String mRolePath;
    private String mTitlePath;
    private String mActivityName;
    private String mActivityIcon;
    private int mEndTime;
    private int mDelayTime;

    private List<AwardData> m_AwardDataList;
    public List<AwardData> AwardDataList
    {
        get { return m_AwardDataList; }
    }

    private List<String> mGoodIDList = new List<String>();
    private int mMaxBuyNum;
    private int mAlreadyBuyNum;
    private String mEntryTitleNum;
    private String mEntryDescNum;
    private int mEntryID;
    private String mSDKEntryID;
    private int mNeenMoney;
    private int mActivityID;

    public string ActivityID
    {
        get { return mActivityID.ToString();}
    }

    public List<string> GoodIDList
    {
        get { return mGoodIDList; }
    }

    public bool State
    {
        get { return mState; }
    }

    public int EndTime
    {
        get { return mEndTime; }
    }

    public int NeenMoney
    {
        get { return mNeenMoney; }
    }

    public int EntryTitleNum
    {
        // Parsed on every read. int.Parse throws if the stored string is null, as it is before any
        // successful Init, or if it is not an integer.
        get { return int.Parse(mEntryTitleNum); }
    }

    public int EntryDescNum
    {
       get { return int.Parse(mEntryDescNum); }
    }

    public int MaxBuyNum
    {
        get { return mMaxBuyNum; }
    }

    public String TitlePath {
        get { return mTitlePath; }
    }
	
    public void Init(ErlArray _erl)
    {
        int index = 0;
        // Any value below 1 means off. When off, Init returns here and every other field keeps its
        // previous value.
        mState = GameUtils.Str2Int( _erl.Value[index++].getValueString() ) < 1 ? false : true;

        if( !mState ) return;

        mActivityName = _erl.Value[index++].getValueString();
        mActivityIcon = _erl.Value[index++].getValueString();
        mEndTime = GameUtils.Str2Int( _erl.Value[index++].getValueString() );
        // Element 4 is a nested array. index is then reset to walk its contents, and reset again
        // for each deeper array.
        ErlArray tempElement = _erl.Value[index+0] as ErlArray;


        index = 0;
        mRolePath = tempElement.Value[index++].getValueString();
        mDelayTime = GameUtils.Str2Int( tempElement.Value[index++].getValueString() );

        // Activity info layout: [0] activity id, [1] [good id list, price], [2] awards, [3] max
        // buys, [4] bought count, [5] title number, [6] description number, [7] title path.
        ErlArray actaryInfo = tempElement.Value[index] as ErlArray;


        index = 0;
        mActivityID = GameUtils.Str2Int( actaryInfo.Value[index++].getValueString() );
        ErlArray timesAndGetArray = actaryInfo.Value[index] as ErlArray;


        index = 0;
        ErlArray GoodList = timesAndGetArray.Value[index++] as ErlArray;

        // Cleared before refilling so that IDs from an earlier message do not remain.
        mGoodIDList.Clear();
        for (int i = 0; i < GoodList.Value.Length; i++)
        {
            mGoodIDList.Add(GoodList.Value[i].getValueString());
        }
        mNeenMoney = GameUtils.Str2Int(timesAndGetArray.Value[index++].getValueString());//price


        // index jumps to 2 because it was reused for the inner array. The reads below continue in
        // actaryInfo after the [good ids, price] pair.
        index = 2;
        ErlArray awardArray = actaryInfo.Value[index++] as ErlArray;
        m_AwardDataList = PlayerModel.Inst.ParseAward( awardArray, 1 );

        mMaxBuyNum = GameUtils.Str2Int(actaryInfo.Value[index++].getValueString());//times

        mAlreadyBuyNum = GameUtils.Str2Int(actaryInfo.Value[index++].getValueString());

        mEntryTitleNum = actaryInfo.Value[index++].getValueString();
        mEntryDescNum = actaryInfo.Value[index++].getValueString();
        mTitlePath = actaryInfo.Value[index++].getValueString();

    }

    public void GetPushGiftData(ErlArray _erl)
    {
        ActiveNextItme(_erl);
    }

    public void PushGiftActiveNextItem(ErlArray _erl)
    {
        ActiveNextItme(_erl);
    }

    private void ActiveNextItme(ErlArray _erl)
    {
        int index = 0;
        // The first element wraps [state, activity info]; the info uses Init's activity layout but
        // has no title path. index is 1 after the state read, so it points at the info.
        ErlArray state = _erl.Value[index] as ErlArray;

        mState = GameUtils.Str2Int(state.Value[index++].getValueString()) < 1 ? false : true;

        ErlArray tempElement = null;
        if (mState)
        {

            ErlArray actaryInfo = state.Value[index] as ErlArray;

            #region 2

            index = 0;
            mActivityID = GameUtils.Str2Int(actaryInfo.Value[index++].getValueString());
            ErlArray timesAndGetArray = actaryInfo.Value[index] as ErlArray;


            index = 0;
            ErlArray GoodList = timesAndGetArray.Value[index++] as ErlArray;
            mGoodIDList.Clear();
            for (int i = 0; i < GoodList.Value.Length; i++)
            {
                mGoodIDList.Add(GoodList.Value[i].getValueString());
            }
            mNeenMoney = GameUtils.Str2Int(timesAndGetArray.Value[index++].getValueString());//price


            index = 2;
            ErlArray awardArray = actaryInfo.Value[index++] as ErlArray;
            m_AwardDataList = PlayerModel.Inst.ParseAward( awardArray, 1 );
            mMaxBuyNum = GameUtils.Str2Int(actaryInfo.Value[index++].getValueString());//times
            mAlreadyBuyNum = GameUtils.Str2Int(actaryInfo.Value[index++].getValueString());
            mEntryTitleNum = actaryInfo.Value[index++].getValueString();
            mEntryDescNum = actaryInfo.Value[index++].getValueString();
            #endregion
        }

        // The second element's awards are parsed with type argument 2 and shown even when the
        // state is off.
        tempElement = _erl.Value[1] as ErlArray;
        List<AwardData> getAwardList = PlayerModel.Inst.ParseAward( tempElement, 2 );
        GetAwardManager.Instance.ShowGetAwardWindow( getAwardList );
    }
}
