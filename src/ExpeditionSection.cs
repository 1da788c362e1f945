/*
 * Base class for sections driven by an ExpeditionTaskViewer that each subclass finds. Opening the
 * section branches on the task's expedition_status to show the expedition confirm, the reward
 * confirm, or just a toast and a close. The shield confirm replaces the expedition confirm, and
 * closing it runs ViewSection again so the status is checked anew.
 */
namespace Ire
{
    public abstract class ExpeditionSection : Section
    {
        public ExpeditionConfirm expedition;
        public PlunderConfirm plunder;
        public ExpeditionShieldConfirm shieldConfirm;

        protected abstract ExpeditionTaskViewer GetViewer();

        /// <summary>
        /// All three dialogs are closed before base.Awake, so none of them is visible until
        /// ViewSection picks one.
        /// </summary>
        protected override void Awake()
        {
            this.expedition.Close();
            this.plunder.Close();
            this.shieldConfirm.Close();

            base.Awake();
        }

        public override void ViewSection()
        {
            ExpeditionTaskViewer viewer = GetViewer();

            // 임시 작업 상태일때는 바로 확인 창을 띄운다.
            switch ( viewer.Task.expedition_status )
            {
                case 0:
                    base.ViewSection();
                    this.expedition.Init( viewer );
                    break;

                case 1:
                case 3:
                    // 약탈 대기중일때는 알림만 띄운다.
                    CampMgr.Instance.AddToast( Util.LocalizedContentsString( "PLUNDERING" ) );
                    CampMgr.Instance.Close();
                    break;

                case 2: // 완료된 작업은 보상을 받는 확인창을 띄운다.
                    base.ViewSection();
                    this.plunder.Init( viewer );
                    break;
            }
        }

        protected override void Clear()
        {
            this.expedition.Close();
            this.plunder.Close();
            this.shieldConfirm.Close();

            base.Clear();
        }

        public void ViewShieldConfirm( ExpeditionTaskViewer viewer )
        {
            this.expedition.Close();
            this.shieldConfirm.Init( viewer );

            // While the shield confirm is open, the camp close button returns to the status-driven
            // view.
            CampMgr.Instance.SetCloseAction( this.CloseShieldConfirm );
        }

        public void CloseShieldConfirm()
        {
            this.shieldConfirm.Close();

            ViewSection();
        }
    }
}
