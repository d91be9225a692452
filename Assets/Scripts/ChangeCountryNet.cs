/*
 * Sends country-change requests and a request for change-country info. Each one is a keyed message
 * handed to the base class's Access together with a response handler. The two change requests
 * store the caller's callback in one shared field before sending. Their handlers run that callback
 * only when the response state is ok and the payload is an ErlKVMessage. The info request instead
 * captures its callback in a closure and passes along the reply's "msg" array.
 */
using YoukiaCore;
using p4;

public class ChangeCountryNet : GameNetBase
    {
        /// <summary>
        /// Both change requests share this field, and each send overwrites it. If a second request
        /// goes out before the first replies, both handlers invoke the latest callback.
        /// </summary>
        private YoukiaCore.CallBack m_Callback1;

        public void SendChangeCountry(int country, YoukiaCore.CallBack back)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/role/change_country");
            _msg.addValue("country", new ErlInt(country));

            m_Callback1 = back;

            Access(_msg, OnChangeCountryCallback, NetDef.SendType.block);
        }
        public void OnChangeCountryCallback(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // Any non-ok state ends here silently, so the stored callback does not run for that
            // request.
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (msg != null && m_Callback1 != null) m_Callback1();
        }

        public void SendChangeCountr2(int country, YoukiaCore.CallBack back)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/role/change_country2");
            _msg.addValue("country", new ErlInt(country));

            m_Callback1 = back;

            Access(_msg, OnChangeCountryCallback2, NetDef.SendType.block);
        }

        public void OnChangeCountryCallback2(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (msg != null && m_Callback1 != null) m_Callback1();
        }

        public void GetChangeCountryInfo(YoukiaCore.CallBack<ErlArray> back)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/role/get_change_country_info2");

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.ok)
                    return;
                ErlKVMessage msg = obj as ErlKVMessage;
                GameUtils.PrintCmdInfo(msg);
                if (msg != null)
                {
                    // The as-cast yields null when "msg" is absent or not an array, and back is
                    // still called with that null.
                    ErlArray _msg1 = msg.getValue("msg") as ErlArray;
                    if (back != null)
                    {
                        back(_msg1);
                    }
                }
            }, NetDef.SendType.block);
        }

    }
