/*
 * Drives the heads-up display for a two-side deathmatch on top of PlayerHUD: a ping readout, round
 * timer, team scores, per-player status slots, HP gauges for networked players, kill and event
 * toasts, a timed "best play" popup and a toggleable scoreboard. Start fetches the game manager as
 * DeathMatchMgr into mgr, and most methods call mgr.IsMyTeam so that the local side is drawn in
 * the "blue" widgets and the other side in the "red" ones. SetAllUserState assigns status slots
 * and records them in blue_states and red_states. The die and revive handlers index those
 * dictionaries directly, so players must be registered first. BestPlay runs one popup coroutine at
 * a time and queues the rest, and each finished coroutine starts the next queued one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    /// <summary>
    /// Overrides the PlayerHUD behaviour that differs in deathmatch; gm, damage, tween, titlePanel,
    /// information, autoState and the toast and control helpers used below are inherited from the
    /// base class.
    /// </summary>
    public class DeathmatchHUD : PlayerHUD
    {
        /// <summary>
        /// Both ping widgets are rewritten every frame by SetPing, which Update calls.
        /// </summary>
        public dfSprite pingIcon;
        public dfLabel pingValue;
        /// <summary>
        /// Shown, filled and faded by BestPlayFade; the tween is stopped, reset and replayed for
        /// every popup so each one animates from the start.
        /// </summary>
        public dfPanel bestplay;
        public dfTweenVector3 bestplayTween;
        /// <summary>
        /// Text and colours are set by SetRemainTime, which turns the text red below one minute.
        /// </summary>
        public dfLabel timer;
        /// <summary>
        /// SetTeamScore writes the local side's score here and the other side's into redScore,
        /// whatever the side's actual TeamType.
        /// </summary>
        public dfLabel blueScore;
        public dfLabel redScore;
        /// <summary>
        /// Toggled by OnScoreBoard and hidden by EndGame; its first child holds the row controls,
        /// with rows 1 to 3 for the local side and rows 4 to 6 for the other side.
        /// </summary>
        public dfPanel scoreBoard;
        /// <summary>
        /// Played each time PlayRoundMessage shows the round title.
        /// </summary>
        public dfTweenGroup titleTween;
        /// <summary>
        /// Status slots indexed by registration order, with 0 to 2 for the local side and 3 upward
        /// for the other side; in each slot child 0 is the helmet icon and child 1 is the overlay
        /// shown while the player is dead.
        /// </summary>
        public dfSprite[] states;

        // 핵심 플레이 재생 Queue
        Queue<IEnumerator> bestPlayQueue = new Queue<IEnumerator>();
        /// <summary>
        /// Holds the popup coroutine that is running now, or null when none is; BestPlay reads it
        /// to choose between starting a popup and queueing it.
        /// </summary>
        IEnumerator bestPlayCoroutine = null;

        // 토스트 메시지
        dfLabel titleLabel;

        // 길드 결투 매니저
        DeathMatchMgr mgr;

        /// <summary>
        /// Filled by InitHP and emptied by RemoveHP; UpdateHP and AbnormalMonsterHPGauge look
        /// controllers up here and silently skip any that have no gauge.
        /// </summary>
        protected Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();
        /// <summary>
        /// Map each registered player to their status slot sprite; OnUserDie and OnUserRevive index
        /// these directly, while OnUserDisconnect uses TryGetValue and tolerates unknown players.
        /// </summary>
        Dictionary<MatchPlayer, dfSprite> blue_states = new Dictionary<MatchPlayer, dfSprite>();
        Dictionary<MatchPlayer, dfSprite> red_states = new Dictionary<MatchPlayer, dfSprite>();

        #region Override Members
        /// <summary>
        /// base.Start runs first; mgr comes from an as-cast, so it is null when the current game
        /// manager is not a DeathMatchMgr, and almost every method below dereferences it.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            mgr = Util.GetGameManager() as DeathMatchMgr;
        }

        /// <summary>
        /// Caches the first child named "Title" as the label PlayRoundMessage writes into; if no
        /// such child exists, titleLabel stays null. The panel starts hidden.
        /// </summary>
        protected override void SetTitle()
        {
            //타이틀 라벨
            int count = titlePanel.Controls.Count;
            for (int i = 0; i < count; ++i)
            {
                dfControl control = titlePanel.Controls[i];
                if (control.name.Equals("Title"))
                {
                    titleLabel = control as dfLabel;
                    break;
                }
            }

            titlePanel.IsVisible = false;
        }

        /// <summary>
        /// The ping display is refreshed before the base per-frame update.
        /// </summary>
        protected override void Update()
        {
            SetPing();
            base.Update();
        }

        /// <summary>
        /// Yields once and ends, so the base title sequence is skipped; the round title is shown
        /// through PlayRound instead.
        /// </summary>
        public override IEnumerator PlayTitle()
        {
            yield return null;
        }

        /// <summary>
        /// Returns at once; receiver is called from the coroutine after delay seconds.
        /// </summary>
        public void PlayRound(Action receiver, float delay)
        {
            StartCoroutine(PlayRoundMessage(receiver, delay));
        }

        /// <summary>
        /// Steps run in order: the HUD is made visible, the combo display is set, and the localized
        /// FIGHT title is shown and animated. After delay seconds the title is hidden and only then
        /// is receiver invoked.
        /// </summary>
        IEnumerator PlayRoundMessage(Action receiver, float delay)
        {
            VisibleHUD();
            SetCombo();
            titlePanel.IsVisible = true;
            titleLabel.Text = Util.LocalizedNameString("FIGHT");

            titleTween.Play();
            
            yield return new WaitForSeconds(delay);
            titlePanel.IsVisible = false;

            receiver();
        }

        /// <summary>
        /// Only hides the scoreboard; the other widgets keep their state.
        /// </summary>
        public void EndGame()
        {
            scoreBoard.IsVisible = false;
        }

        /// <summary>
        /// Auto play is kept off in this mode: OnAutoPlay routes to StopAutoPlay, both
        /// StartAutoPlay and StopAutoPlay clear gm.Auto_Play, and AutoPlay forces the state to
        /// Disable whatever the arguments are.
        /// </summary>
        public override void OnAutoPlay()
        {
            StopAutoPlay();
        }

        protected override void StartAutoPlay()
        {
            gm.Auto_Play = false;
        }

        protected override void StopAutoPlay()
        {
            gm.Auto_Play = false;
        }

        public override void AutoPlay(bool enable, bool auto)
        {
            autoState = AutoState.Disable;
        }

        /// <summary>
        /// Empty override, so the base hide logic does not run here.
        /// </summary>
        public override void HideAutoPlay()
        {

        }

        public override void SetPickerButton(dfButton btn)
        {
            base.SetPickerButton(btn);
        }

        /// <summary>
        /// Only NetPlayerController instances get a gauge, instantiated from the ComradeHP prefab
        /// under the information panel. A Blue-team player's label is "Lv", the level, a space and
        /// the name (level 12 gives "Lv12 " followed by the name), while a Red-team player shows
        /// the bare name. Here the side comes from netpc.TeamType rather than mgr.IsMyTeam.
        /// </summary>
        public override void InitHP(MoveController controller)
        {
            if (controller is NetPlayerController)
            {
                NetPlayerController netpc = controller as NetPlayerController;
                if (netpc != null)
                {
                    GameObject obj = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
                    dfControl c = information.AddPrefab(obj);
                    ComradeGauge gauge = c.GetComponent<ComradeGauge>();

                    // 네트워크 플레이어 정보 설정
                    if (netpc.TeamType == TeamType.Blue)
                    {
                        string name = Util.AppendString("Lv", netpc.Level, ' ', netpc.Comrade_Name);
                        // The guild line is the emblem sprite markup, a space and the guild name,
                        // or empty when the player has no guild name.
                        string guild = !string.IsNullOrEmpty(netpc.GuildName) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(netpc.Emblem)), ' ', netpc.GuildName) : string.Empty;
                        gauge.InitGauge(name, guild, netpc);
                    }
                    else
                    {
                        string guild = !string.IsNullOrEmpty(netpc.GuildName) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(netpc.Emblem)), ' ', netpc.GuildName) : string.Empty;
                        gauge.InitGauge(netpc.Comrade_Name, guild, netpc);
                    }
                    // Dictionary.Add throws on a duplicate key, so InitHP may run only once per
                    // controller until RemoveHP has dropped its entry.
                    comrade_gauges.Add(netpc, gauge);
                }
            }
        }

        /// <summary>
        /// For the local PlayerController this shows a floating damage number; for a networked
        /// player it forwards the hit to that player's gauge, and other controller types are
        /// ignored.
        /// </summary>
        public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
        {
            if (controller is PlayerController)
            {
                // 피격 연출
                CancelInvoke("HidePlayerDamage");

                damage.IsVisible = true;
                // Physical damage is floored before display, so 12.7 becomes "12".
                damage.Text = Mathf.FloorToInt(affect.GetPhysicalDamage()).ToString();
                // Poison and explosion damage use their own colours; any other affect is coloured
                // by the element of the affect's creator.
                if (affect is Affect_Poison)
                {
                    Util.SetAbnormalDamageColor(damage, AbnormalType.Poison);
                }
                else if (affect is Affect_Explosion)
                {
                    Util.SetAbnormalDamageColor(damage, AbnormalType.Explosion);
                }
                else
                {
                    Util.SetElementDamageColor(damage, affect.Creator.ElementType);
                }

                // The critical boost runs after SetDamageSize, so it scales whatever size that
                // call chose; a scale of 1.0 becomes 1.3.
                Util.SetDamageSize(damage, affect.Creator.ElementType, ability);
                if (affect.IsCritical())
                {
                    damage.TextScale *= 1.3f;               // 30% 더 큰 폰트
                }

                // Reset before Play restarts the popup animation from the start for every hit,
                // even while the previous one is still running.
                tween.Reset();
                tween.Play();

                Invoke("HidePlayerDamage", 1f);
            }
            else if (controller is NetPlayerController)
            {
                NetPlayerController netpc = controller as NetPlayerController;

                ComradeGauge cg = null;
                if (comrade_gauges.TryGetValue(netpc, out cg))
                {
                    cg.UpdateGauge(affect, ability);
                }
            }
        }

        /// <summary>
        /// The gauge object is deactivated rather than destroyed, and its entry is removed so later
        /// UpdateHP calls for this controller do nothing.
        /// </summary>
        public override void RemoveHP(MoveController controller)
        {
            if (controller is NetPlayerController)
            {
                NetPlayerController netpc = controller as NetPlayerController;

                ComradeGauge cg = null;
                if(comrade_gauges.TryGetValue(netpc, out cg))
                {
                    cg.gameObject.SetActive(false);
                    comrade_gauges.Remove(netpc);
                }
            }
        }
        #endregion

        /// <summary>
        /// The slot index is the number of players already registered on that side, read before
        /// adding. The first local player gets slot 0 and the second slot 1; the first opponent
        /// gets slot 3 and the second slot 4.
        /// </summary>
        void SetUserState(TeamType team, MatchPlayer user)
        {
            dfSprite state = null;
            if (team == TeamType.Blue)
            {
                state = states[blue_states.Count];
                if (user != null)
                {
                    blue_states.Add(user, state);
                }
            }
            else
            {
                state = states[red_states.Count + 3];
                if (user != null)
                {
                    red_states.Add(user, state);
                }
            }
            // Resets the slot to white, shows the helmet icon (child 0) and hides the death
            // overlay (child 1).
            state.Color = Color.white;
            dfSprite icon = state.Controls[0] as dfSprite;
            // The helmet item id is resolved through ItemMgr to the icon sprite name.
            icon.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(user.GetHelmet()).IconName;
            state.Controls[0].IsVisible = true;
            state.Controls[1].IsVisible = false;
        }

        /// <summary>
        /// 모든 팀원들의 상태 초기화
        /// </summary>
        /// <param name="user"></param>
        public void SetAllUserState(List<MatchPlayer> user)
        {
            // Each player is sent to the blue or red slots by mgr.IsMyTeam rather than by literal
            // team. Calling this twice for the same players would re-add dictionary keys and
            // throw, so it is meant to run once per player set.
            int count = user.Count;
            for (int i = 0; i < count; ++i)
            {
                MatchPlayer matchPlayer = user[i];
                if (mgr.IsMyTeam(matchPlayer.GetTeamType()))
                {
                    SetUserState(TeamType.Blue, matchPlayer);
                }
                else
                {
                    SetUserState(TeamType.Red, matchPlayer);
                }
            }
        }

        // 유저 죽었을 시 호출부
        public void OnUserDie(MatchPlayer match, MoveController controller, Affect affect, int point)
        {
            // With a null match, isTeam is false and no status slot changes, so the toast wording
            // falls to the other-side variants.
            bool isTeam = match != null && mgr.IsMyTeam(match.GetTeamType());
            if (match != null)
            {
                dfSprite state = null;
                if (isTeam)
                {
                    state = blue_states[match];
                }
                else
                {
                    state = red_states[match];
                }
                // Disabling the slot and showing the death overlay are both undone by
                // OnUserRevive.
                state.IsEnabled = false;
                state.Controls[1].IsVisible = true;
            }

            // The victim's display name comes from the controller type; any other controller type
            // leaves it empty.
            string target = string.Empty; // 대상
            if (controller is NetPlayerController)
            {
                NetPlayerController npc = controller as NetPlayerController;
                target = npc.Comrade_Name;
            }
            else if (controller is PlayerController)
            {
                target = Player.Instance.Name;
            }

            // 낙사
            if (affect is Affect_Fall)
            {
                string strFall = string.Empty;
                if (isTeam)
                {
                    strFall = string.Format(Util.LocalizedContentsString("FALLKILLBYMYTEAM"), target);
                }
                else
                {
                    strFall = string.Format(Util.LocalizedContentsString("FALLKILLBYCORRUPT"), target);
                }
                AddToast(Util.AppendString(strFall));
            }
            else if (affect is Affect_Poison)
            {
                string strPoison = string.Empty;
                if (isTeam)
                {
                    strPoison = string.Format(Util.LocalizedContentsString("POISONKILLBYMYTEAM"), target);
                }
                else
                {
                    strPoison = string.Format(Util.LocalizedContentsString("POISONKILLBYCORRUPT"), target);
                }
                AddToast(Util.AppendString(strPoison));
            }
            else
            {
                string strAttack = string.Empty;
                // A kill whose creator is the victim (for example a self-hitting skill) returns
                // here with no toast, after the status slot above has already been marked dead.
                if (affect.Creator == controller) return;   // 스킬등으로 인한 자해가 있을 수 있음
                if (affect.Creator is NetPlayerController)
                {
                    NetPlayerController npc = affect.Creator as NetPlayerController;

                    // The key flips on the victim's side: a local-side victim was killed by an
                    // opponent, so "ATTACKKILLBYCORRUPT" is used, and otherwise
                    // "ATTACKKILLBYMYTEAM". A kill by the local player always uses the MYTEAM key.
                    if (isTeam)
                    {
                        strAttack = string.Format(Util.LocalizedContentsString("ATTACKKILLBYCORRUPT"), npc.Comrade_Name, target);
                    }
                    else
                    {
                        strAttack = string.Format(Util.LocalizedContentsString("ATTACKKILLBYMYTEAM"), npc.Comrade_Name, target);
                    }
                }
                else if (affect.Creator is PlayerController)
                {
                    strAttack = string.Format(Util.LocalizedContentsString("ATTACKKILLBYMYTEAM"), Player.Instance.Name, target);
                }
                // The point value is appended in brackets, so 50 points gives " [+50]" after the
                // formatted text. If the creator is neither controller type, the toast is only
                // that suffix.
                AddToast(Util.AppendString(strAttack, " [+", point, ']'));
            }
        }

        /// <summary>
        /// Reverses OnUserDie's slot change; a null user is ignored.
        /// </summary>
        public void OnUserRevive(MatchPlayer user)
        {
            if (user != null)
            {
                dfSprite state = null;
                if (mgr.IsMyTeam(user.GetTeamType()))
                {
                    state = blue_states[user];
                }
                else
                {
                    state = red_states[user];
                }
                state.IsEnabled = true;
                state.Controls[1].IsVisible = false;
            }
        }

        /// <summary>
        /// Unregistered players are skipped through TryGetValue. A found slot is painted black and
        /// has both children hidden, leaving an empty dark slot.
        /// </summary>
        public void OnUserDisconnect(MatchPlayer user)
        {
            if (user != null)
            {
                dfSprite state = null;
                if (mgr.IsMyTeam(user.GetTeamType()))
                {
                    if (blue_states.TryGetValue(user, out state))
                    {
                        state = blue_states[user];
                    }
                }
                else
                {
                    if (red_states.TryGetValue(user, out state))
                    {
                        state = red_states[user];
                    }
                }

                if (state != null)
                {
                    // Both DisabledColor and Color are set, so the slot shows black whether or not
                    // an earlier death left it disabled.
                    state.DisabledColor = state.Color = Color.black;
                    state.Controls[0].IsVisible = false;
                    state.Controls[1].IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Routes the score by mgr.IsMyTeam, so the local side always lands in blueScore.
        /// </summary>
        public void SetTeamScore(TeamType team, int score)
        {
            if (mgr.IsMyTeam(team))
            {
                blueScore.Text = score.ToString();
            }
            else
            {
                redScore.Text = score.ToString();
            }
        }

        /// <summary>
        /// Called by Invoke one second after the latest hit shown in UpdateHP.
        /// </summary>
        void HidePlayerDamage()
        {
            damage.IsVisible = false;
        }

        /// <summary>
        /// Empty override, so no retry behaviour runs in this mode.
        /// </summary>
        public override void RetryGame()
        {
            
        }

        /// <summary>
        /// The time is rounded up to whole seconds, so 12.3 displays "13". Below 60 the red channel
        /// ramps as 135 + (60 - time) * 2: 59 gives 137, 1 gives 253 and 0 gives 255.
        /// </summary>
        public void SetRemainTime(float time)
        {
            time = Mathf.CeilToInt(time);
            if (time < 60)
            {
                float changeColor = 135 + (60 - time) * 2;
                timer.Color = new Color32((byte)changeColor, 0, 0, 255);
                timer.BottomColor = new Color32((byte)changeColor, 95, 95, 255);
                if (time < 10)
                {
                    // Below 10 seconds "Play" is sent to the timer's components on every call, not
                    // only once.
                    timer.SendMessage("Play");
                }
            }
            else
            {
                // At 60 seconds or more the normal white top and grey bottom colours are restored.
                timer.Color = Color.white;
                timer.BottomColor = new Color32(95, 95, 95, 255);
            }

            timer.Text = time.ToString();
        }

        /// <summary>
        /// Only ComradeController instances are handled, and the gauge is recoloured only if one
        /// was registered for that controller.
        /// </summary>
        public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
        {
            if (controller is ComradeController)
            {
                ComradeController comrade = controller as ComradeController;

                ComradeGauge gauge = null;
                if (comrade_gauges.TryGetValue(comrade, out gauge))
                {
                    gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
                }
            }
        }

        /// <summary>
        /// Observing hides every input control and the gauge; leaving observe mode shows them
        /// again, each Visible call receiving false.
        /// </summary>
        public override void SetObserveMode(bool observe)
        {
            if (observe)
            {
                HideAttack1Control();
                HideAttack2Control();
                HideEvadeControl();
                HideGuardControl();
                HideMoveControl();
                HideSkillControl();
                HideGauge();
            }
            else
            {
                VisibleAttack1Control(false);
                VisibleAttack2Control(false);
                VisibleEvadeControl(false);
                VisibleGuardControl(false);
                VisibleMoveControl(false);
                VisibleSkillControl(false);
                VisibleGauge();
            }
        }

        /// <summary>
        /// 핑 갱신
        /// </summary>
        public void SetPing()
        {
            // The thresholds are inclusive: a ping at or below MinPing gets the first icon, at or
            // below MaxPing the second, and anything higher the third. These match the green,
            // yellow and red bands in SetScore. The label reads, for example, "85ms".
            int ping = mgr.GetMyPing();
            if (ping <= mgr.MinPing)
            {
                pingIcon.SpriteName = "Icon_Ping_01";
            }
            else if (ping <= mgr.MaxPing)
            {
                pingIcon.SpriteName = "Icon_Ping_02";
            }
            else
            {
                pingIcon.SpriteName = "Icon_Ping_03";
            }
            pingValue.Text = Util.AppendString(ping, "ms");
        }

        /// <summary>
        /// Rows are filled only when the board becomes visible, so it shows a snapshot taken at
        /// opening and does not refresh while open. Players are split into the local side and the
        /// other side in the dictionary's enumeration order.
        /// </summary>
        public void OnScoreBoard()
        {
            scoreBoard.IsVisible = !scoreBoard.IsVisible;

            if (scoreBoard.IsVisible)
            {
                dfControl match = scoreBoard.Controls[0];

                Dictionary<PhotonPlayer, DeathMatchMgr.PlayerScore> scores = mgr.PlayerScores;
                List<PhotonPlayer> list1P = new List<PhotonPlayer>();
                List<PhotonPlayer> list2P = new List<PhotonPlayer>();
                foreach (KeyValuePair<PhotonPlayer, DeathMatchMgr.PlayerScore> pair in scores)
                {
                    DeathMatchMgr.PlayerScore score = pair.Value;
                    if (mgr.IsMyTeam(score.teamType))
                    {
                        list1P.Add(pair.Key);
                    }
                    else
                    {
                        list2P.Add(pair.Key);
                    }
                }
                int index;

                // Each side shows at most three players, in rows 1 to 3 for the local side and 4
                // to 6 for the other side; players past the third are not shown, and unused rows
                // are cleared by passing null to SetScore.
                for (index = 0; index < 3; ++index)
                {
                    dfControl control1 = match.Controls[index + 1];
                    if (list1P.Count > index)
                    {
                        PhotonPlayer player = list1P[index];
                        DeathMatchMgr.PlayerScore score1 = scores[player];
                        MatchPlayer match1 = mgr.GetMatchPlayer(player);
                        SetScore(control1, score1, match1);
                    }
                    else
                    {
                        SetScore(control1, null, null);
                    }
                }

                for (index = 0; index < 3; ++index)
                {
                    dfControl control2 = match.Controls[index + 4];
                    if (list2P.Count > index)
                    {
                        PhotonPlayer player = list2P[index];
                        DeathMatchMgr.PlayerScore score2 = scores[player];
                        MatchPlayer match2 = mgr.GetMatchPlayer(player);
                        SetScore(control2, score2, match2);
                    }
                    else
                    {
                        SetScore(control2, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Children are matched by name and any unrecognised name is left untouched; a null score
        /// hides every child in the row.
        /// </summary>
        void SetScore(dfControl control, DeathMatchMgr.PlayerScore score, MatchPlayer match)
        {
            if (score != null)
            {
                int count1 = control.Controls.Count;
                for (int i1 = 0; i1 < count1; ++i1)
                {
                    dfControl obj = control.Controls[i1];
                    switch (obj.name)
                    {
                        case "Icon":
                            (obj as dfSprite).SpriteName = SystemDataMgr.Instance.ItemMgr.Find(score.helmet).IconName;
                            break;
                        case "Level":
                            (obj as dfLabel).Text = score.level.ToString();
                            break;
                        case "Nickname":
                            (obj as dfLabel).Text = score.nickname;
                            break;
                        case "Kill":
                            (obj as dfLabel).Text = score.kill.ToString();
                            break;
                        case "Death":
                            (obj as dfLabel).Text = score.death.ToString();
                            break;
                        case "Assist":
                            (obj as dfLabel).Text = score.assist.ToString();
                            break;
                        case "Point":
                            (obj as dfLabel).Text = score.score.ToString();
                            break;
                        // The ping cell is shown only when a MatchPlayer was found, and is
                        // coloured by the same inclusive MinPing and MaxPing bands as SetPing.
                        case "Ping":
                            if (match != null)
                            {
                                obj.IsVisible = true;
                                dfLabel label = obj as dfLabel;
                                label.Text = match.Ping.ToString();
                                if (match.Ping <= mgr.MinPing)
                                {
                                    label.Color = Color.green;
                                }
                                else if (match.Ping <= mgr.MaxPing)
                                {
                                    label.Color = Color.yellow;
                                }
                                else
                                {
                                    label.Color = Color.red;
                                }
                            }
                            else
                            {
                                obj.IsVisible = false;
                            }
                            break;
                    }
                }
            }
            else
            {
                int count = control.Controls.Count;
                for (int i = 0; i < count; ++i)
                {
                    dfControl obj = control.Controls[i];
                    obj.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Empty override, so the base cause-of-death display does not run here.
        /// </summary>
        public override void CauseOfDeath(MoveController death, Affect affect)
        {

        }

        /// <summary>
        /// Builds the toast for a match event. Local-side events read the localized contents table,
        /// and the other side's events read the tooltip table with the same keys. The message's
        /// format placeholder receives the player name.
        /// </summary>
        void AddBestPlayToast(MatchEvent type, TeamType team, string player, int point)
        {
            string msg = string.Empty;

            if (mgr.IsMyTeam(team))
            {
                switch(type)
                {
                    case MatchEvent.Assist:         msg = Util.LocalizedContentsString(string.Empty); break;
                    case MatchEvent.KillAll: msg = Util.LocalizedContentsString("DEATHMATCHBROADCAST1"); break;
                    case MatchEvent.ChainKill: msg = Util.LocalizedContentsString("DEATHMATCHBROADCAST2"); break;
                    case MatchEvent.KillSlaughter: msg = Util.LocalizedContentsString("DEATHMATCHBROADCAST3"); break;
                    case MatchEvent.FirstKill: msg = Util.LocalizedContentsString("DEATHMATCHBROADCAST4"); break;
                    case MatchEvent.FatalDeath: msg = Util.LocalizedContentsString("DEATHMATCHBROADCAST5"); break;
                    case MatchEvent.Backstab: msg = Util.LocalizedContentsString("DEATHMATCHBROADCAST6"); break;
                }
            }
            else
            {
                switch (type)
                {
                    case MatchEvent.Assist: msg = Util.LocalizedContentsString(string.Empty); break;
                    case MatchEvent.KillAll: msg = Util.LocalizedTooltipString("DEATHMATCHBROADCAST1"); break;
                    case MatchEvent.ChainKill: msg = Util.LocalizedTooltipString("DEATHMATCHBROADCAST2"); break;
                    case MatchEvent.KillSlaughter: msg = Util.LocalizedTooltipString("DEATHMATCHBROADCAST3"); break;
                    case MatchEvent.FirstKill: msg = Util.LocalizedTooltipString("DEATHMATCHBROADCAST4"); break;
                    case MatchEvent.FatalDeath: msg = Util.LocalizedTooltipString("DEATHMATCHBROADCAST5"); break;
                    case MatchEvent.Backstab: msg = Util.LocalizedTooltipString("DEATHMATCHBROADCAST6"); break;
                }
            }

            // The point suffix matches kill toasts: 30 points appends " [+30]".
            AddToast(Util.AppendString(string.Format(msg, player), " [+", point, ']'));
        }

        /// <summary>
        /// The toast is always posted first. Assist then returns without a popup, and every other
        /// event creates a popup; an event value not listed leaves the popup message empty.
        /// </summary>
        public void BestPlay(MatchEvent type, TeamType team, 
            string player, int point)
        {
            // 토스트에 출력
            AddBestPlayToast(type, team, player, point);

            // 팝업창에 출력
            string msg = string.Empty;
            switch(type)
            {
                case MatchEvent.Assist: return;     // 팝업 표시 안함
                case MatchEvent.KillAll: msg = Util.LocalizedNameString("DEATHMATCHBROADCAST1"); break;
                case MatchEvent.ChainKill: msg = Util.LocalizedNameString("DEATHMATCHBROADCAST2"); break;
                case MatchEvent.KillSlaughter: msg = Util.LocalizedNameString("DEATHMATCHBROADCAST3"); break;
                case MatchEvent.FirstKill: msg = Util.LocalizedNameString("DEATHMATCHBROADCAST4"); break;
                case MatchEvent.FatalDeath: msg = Util.LocalizedNameString("DEATHMATCHBROADCAST5"); break;
                case MatchEvent.Backstab: msg = Util.LocalizedNameString("DEATHMATCHBROADCAST6"); break;
            }

            // Creating the iterator runs none of its body. If a popup is already running, this one
            // waits in the queue; otherwise it starts at once and is recorded as the running
            // popup.
            IEnumerator coroutine = BestPlayFade(msg, team, player);
            if (bestPlayCoroutine != null)
            {
                bestPlayQueue.Enqueue(coroutine);
            }
            else
            {
                bestPlayCoroutine = coroutine;
                StartCoroutine(bestPlayCoroutine);
            }
        }

        /// <summary>
        /// Fills the popup by child name and colours the player outline blue for the local side and
        /// red for the other side. It then restarts the tween, holds for two seconds and fades out.
        /// </summary>
        IEnumerator BestPlayFade(string message, TeamType team, string player)
        {
            bestplay.IsVisible = true;
            float opacity = 1f;
            bestplay.Opacity = opacity;

            int count = bestplay.Controls.Count;
            for (int i = 0; i < count; ++i)
            {
                dfControl child = bestplay.Controls[i];
                switch (child.name)
                {
                    case "BestPlay":
                        (child as dfLabel).Text = message;
                        break;
                    case "Player":
                        dfLabel label = child as dfLabel;
                        label.Text = player;
                        label.OutlineColor = mgr.IsMyTeam(team) ? new Color32(50, 123, 213, 255) : // 블루팀
                            new Color32(178, 51, 47, 255);     // 레드팀
                        break;
                }
            }

            bestplayTween.Stop();
            bestplayTween.Reset();
            bestplayTween.Play();

            yield return new WaitForSeconds(2f);

            while (bestplay.Opacity > 0f)
            {
                yield return new WaitForEndOfFrame();
                // When the game leaves the Play process, the panel is hidden but opacity is left
                // unchanged, so the loop keeps waiting frame by frame until play resumes and the
                // fade can finish; the queue does not advance meanwhile.
                if(gm.CurProcess != GameMgr.GameProcess.Play)
                {
                    bestplay.IsVisible = false;
                }
                else
                {
                    // Opacity falls by 4 per second, so the fade lasts about 0.25 s; at 60 fps
                    // that is roughly 15 frames of about 0.0167 s each.
                    opacity -= Time.deltaTime * 4f;
                    bestplay.Opacity = opacity;
                }
            }

            bestplay.IsVisible = false;

            // check queue
            if (bestPlayQueue.Count > 0)
            {
                // The next queued popup starts only after this one has fully faded.
                // bestPlayCoroutine is cleared only here, so the chain relies on each coroutine
                // running to its end.
                bestPlayCoroutine = bestPlayQueue.Dequeue();
                StartCoroutine(bestPlayCoroutine);
            }
            else
            {
                bestPlayCoroutine = null;
            }
        }

        /// <summary>
        /// The four buttons pass gesture indices 0 to 3 to the local player; the first reaches it
        /// through mgr.LocalPlayer and the rest through gm.LocalPlayer.
        /// </summary>
        public void PlayGesture1()
        {
            mgr.LocalPlayer.PlayGesture(0);
        }

        public void PlayGesture2()
        {
            gm.LocalPlayer.PlayGesture(1);
        }

        public void PlayGesture3()
        {
            gm.LocalPlayer.PlayGesture(2);
        }

        public void PlayGesture4()
        {
            gm.LocalPlayer.PlayGesture(3);
        }

        /// <summary>
        /// Pause and Resume are empty overrides, so the base pause handling is skipped in this
        /// mode.
        /// </summary>
        protected override void Pause()
        {

        }

        protected override void Resume()
        {

        }
    }
}
