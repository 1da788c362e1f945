/*
 * Sends request packets to a game server one at a time as Unity coroutines, posting each one as a
 * form field over HTTP, and hands each parsed reply to the callback given at construction. The
 * is_sending flag and the lastSendPacket type together gate sending. A request whose type matches
 * the one in flight is ignored. Any other request made while a send is pending is passed to
 * WebController for backup, and each successful send asks WebController to restore the next one. A
 * Set-Cookie response header is kept in the headers dictionary for later posts. A failed send in
 * the game scene retries after two seconds; otherwise a failure popup is shown and the queue is
 * cleared.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class BmWebClient
    {
        #region Core
        /// <summary>
        /// _mb is only used to start retry coroutines. _onComplete receives each parsed reply
        /// together with the caller's receiver.
        /// </summary>
        public BmWebClient(MonoBehaviour _mb, Action<PurePacket, Action<object>> _onComplete)
        {
            mb = _mb;
            onComplete = _onComplete;
        }

        bool is_sending;
        Action<PurePacket, Action<object>> onComplete;
        MonoBehaviour mb;

        /// <summary>
        /// Type of the request now in flight. A new request of this same type is dropped entirely,
        /// not backed up, until the response arrives and this is cleared.
        /// </summary>
        Type lastSendPacket;

        string serverURL = "http://dev.game.example/game/proxy";
        string[] pvpURL = { "http://dev.pvp.example", "kr", "jp", "asia", "us", "usw", "in", "eu", "au", "cae", "sa" };
        public string[] PvPURL { get { return pvpURL; } }

        /// <summary>
        /// Expects a comma-separated list: the first entry becomes the game server URL and the rest
        /// form the PvP list. For example, "a,kr,jp" gives serverURL "a" and pvpURL {"kr","jp"}. A
        /// string with no comma gives an empty PvP list.
        /// </summary>
        public void SetServer(string url)
        {
            var urls=url.Split(',');

            serverURL = urls[0];
            var count=urls.Length-1;
            pvpURL = new string[count];
            Array.Copy(urls,1,pvpURL,0,count);
        }

        readonly string key = "payload";
        readonly string key_cookie = "Cookie";

        bool CheckSend()
        {
            return !is_sending;
        }

        // iOS에서 AssetBundle을 다운로드받을 때, OS가 화면을 꺼버릴 경우
        // WWW와 관련된 제어권을 잃어버리는 경우가 생길있다.
        // 따라서 후속 처리를 해줘야 한다.
        // 이를 위한 마지막 패킷 정보를 백업하는 구조..
        public void Reset()
        {
            WebController.Instance.RestorePacket();
        }

        public IEnumerator Send_AndWait<T>(T req_object, Action<object> receiver, int retry = 0) where T : new()
        {
            // Same-type requests fall through this check and do nothing.
            if (req_object.GetType() != lastSendPacket)
            {
                if (CheckSend())
                {
                    lastSendPacket = req_object.GetType();
                    is_sending = true;

                    bool show_loading = false;
                    bool isSleepTimeout = false;
                    string jsonString;
                    WWW loader;
                    WWWForm form;
                    try
                    {
                        jsonString = PurePacket.Create(req_object).Serialize();
                        form = new WWWForm();
                        form.AddField(key, jsonString);
                        loader = new WWW(serverURL, form.data, headers);
                        // The loading indicator is shown only after system data is initialized and
                        // only in the camp, guild or game scene. show_loading records this so the
                        // indicator can be cancelled afterwards.
                        if (SystemDataMgr.Instance.IsInitialized && (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game))
                        {
                            show_loading = true;
                            PopupMgr.StartWaitForLoading();
                        }
                    }
                    catch (Exception e)
                    {
                        // If building or starting the request throws, a failure popup is shown.
                        // Only in the game scene does confirming it return to the init scene
                        // through OnSendError.
                        if (PlayerHUD.Instance != null)
                            PlayerHUD.Instance.ClearHUD();
                        var data_fail = SystemDataMgr.Instance.LocalizeMgr.Find("FAILNETWORK");
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                        {
                            var popup_fail = PopupMgr.AddPopup(PopupType.ONE, OnSendError);
                            popup_fail.SetData(data_fail.Name, data_fail.Contents);
                        }
                        else
                        {
                            if (CampMgr.Instance != null)
                                CampMgr.Instance.SkipTutorial();
                            var popup_fail = PopupMgr.AddPopup(PopupType.ONE);
                            popup_fail.SetData(data_fail.Name, data_fail.Tooltip);
                        }
                        WebController.Instance.ClearQueue();
                        // With loader set to null, the yield below resumes on the next frame, and
                        // control skips to the else-if branch that cancels the loading indicator.
                        loader = null;
                        is_sending = false;
                    }

                    // Yielding a WWW suspends the coroutine until the download has finished.
                    yield return loader;

                    PurePacket pocket = null;
                    // Cleared before the reply is handled, so a request of the same type can be
                    // sent again, including a retry.
                    lastSendPacket = null;

                    if (loader != null)
                    {
                        try
                        {
                            if (show_loading)
                                PopupMgr.CancelWaitForLoading();

                            // An error string is rethrown, so that the catch nulls the loader and
                            // the finally block takes the failure path.
                            if (loader.isDone && string.IsNullOrEmpty(loader.error))
                            {
                                var data_string = System.Text.Encoding.UTF8.GetString(loader.bytes);
                                pocket = PurePacket.Deserialize(data_string);

                                //cookie 처리
                                var cookie = string.Empty;
                                // The cookie is saved only when a response succeeds, and it is
                                // sent with every later request.
                                if (loader.responseHeaders.TryGetValue("SET-COOKIE", out cookie))
                                    SetCookie(cookie);
                            }
                            else
                                throw new Exception(loader.error);
                        }
                        catch (Exception e)
                        {
                            loader = null;
                        }
                        finally
                        {
                            // The loader is still non-null here only when the response parsed
                            // without an exception.
                            if (loader != null)
                            {
                                onComplete(pocket, receiver);
                                loader.Dispose();
                                loader = null;
                                is_sending = false;
                                // Runs after is_sending is cleared, so the restored backed-up
                                // packet can actually send.
                                WebController.Instance.RestorePacket();
                            }
                            else
                            {
                                //retry. 유닛생산(게임중 패킷전송) 성공이했는지 실패했는지 판별할수 없기 때문
                                if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                                {
                                    // With MaxRetryCount 2 and a starting retry of 0, the attempts
                                    // at retry 0 and 1 each schedule another send, so there are at
                                    // most three sends before the popup.
                                    if (retry < MaxRetryCount)
                                    {
                                        retry++;
                                        // is_sending stays true during the wait, so other requests
                                        // are backed up instead of being sent.
                                        isSleepTimeout = true;
                                    }
                                    else
                                    {
                                        if (PlayerHUD.Instance != null)
                                            PlayerHUD.Instance.ClearHUD();
                                        var popup_fail = PopupMgr.AddPopup(PopupType.ONE, OnSendError);
                                        var data_fail = SystemDataMgr.Instance.LocalizeMgr.Find("FAILNETWORK");
                                        popup_fail.SetData(data_fail.Name, data_fail.Contents);
                                        WebController.Instance.ClearQueue();
                                        is_sending = false;
                                    }
                                }
                                else
                                {
                                    if (PlayerHUD.Instance != null)
                                        PlayerHUD.Instance.ClearHUD();
                                    if (CampMgr.Instance != null)
                                        CampMgr.Instance.SkipTutorial();
                                    var popup_fail = PopupMgr.AddPopup(PopupType.ONE);
                                    var data_fail = SystemDataMgr.Instance.LocalizeMgr.Find("FAILNETWORK");
                                    popup_fail.SetData(data_fail.Name, data_fail.Tooltip);
                                    WebController.Instance.ClearQueue();
                                    is_sending = false;
                                }
                            }
                        }
                    }
                    else if (show_loading)
                        PopupMgr.CancelWaitForLoading();

                    if (isSleepTimeout)
                    {
                        // After two seconds the flag is cleared and a new coroutine resends the
                        // same request with the incremented count. mb is needed because this
                        // coroutine is about to end.
                        yield return new WaitForSeconds(2f);
                        is_sending = false;
                        mb.StartCoroutine(Send_AndWait(req_object, receiver, retry));
                    }
                }
                else
                    WebController.Instance.BackupPacket(req_object, receiver);
            }
        }

        // 에러 발생 시 처리하는 루틴.
        void OnSendError(bool is_ok)
        {
            // Runs when the failure popup is confirmed, whatever is_ok is. It drops all queued
            // packets and reloads the init scene.
            WebController.Instance.ClearQueue();
            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Init, true);
        }
        #endregion

        #region Memebers
        // 실제 통신을 위해 사용하는 HTTP Headers도 가지고 있다.
        Dictionary<string, string> headers = new Dictionary<string, string>();

        int MaxRetryCount = 2;

        void SetCookie(string cookie_string)
        {
            // Each new cookie replaces the previous one instead of being merged with it.
            headers[key_cookie] = cookie_string;
        }
        #endregion
    }
}
