// Made by Resources/make-resource-class.sh from aapt's R.java for AndroidManifest.xml and Resources/;
// run it again after changing them. Fields take the casing the code uses.
namespace BradaRio
{
    public partial class Resource
    {
        public partial class Animation
        {
            public const int animation_enter = 0x7f040000;
            public const int animation_leave = 0x7f040001;
            public const int animation_pop_enter = 0x7f040002;
            public const int animation_pop_leave = 0x7f040003;
        }

        public partial class Attribute
        {
            public const int selectableItemBackground = 0x7f010000;
        }

        public partial class Drawable
        {
            public const int fmc_out_of_range_0 = 0x7f020000;
            public const int fmc_out_of_range_1 = 0x7f020001;
            public const int fmc_out_of_range_2 = 0x7f020002;
            public const int fmc_out_of_range_3 = 0x7f020003;
            public const int fmc_out_of_range_4 = 0x7f020004;
            public const int fmc_out_of_range_5 = 0x7f020005;
            public const int fmc_waiting_0 = 0x7f020006;
            public const int fmc_waiting_1 = 0x7f020007;
            public const int fmc_waiting_2 = 0x7f020008;
            public const int fmc_waiting_3 = 0x7f020009;
            public const int fmc_waiting_4 = 0x7f02000a;
            public const int fmc_waiting_5 = 0x7f02000b;
            public const int FmcCircleCross = 0x7f02000c;
            public const int FmcCircleTick = 0x7f02000d;
            public const int GotoList = 0x7f02000e;
            public const int health_alert_24x24 = 0x7f02000f;
            public const int ic_Activity = 0x7f020010;
            public const int ic_Behaviour = 0x7f020011;
            public const int ic_bradario_notification_v5 = 0x7f020012;
            public const int ic_Events = 0x7f020013;
            public const int ic_info = 0x7f020014;
            public const int ic_keyboard_arrow_up_white_24dp = 0x7f020015;
            public const int ic_nutrition = 0x7f020016;
            public const int ic_temperature = 0x7f020017;
            public const int ic_TransitionPeriod = 0x7f020018;
            public const int nav_calf_management = 0x7f020019;
            public const int nav_group_management = 0x7f02001a;
            public const int system_alert_24x24 = 0x7f02001b;
        }

        public partial class Id
        {
            public const int Block1 = 0x7f080038;
            public const int Block2 = 0x7f080039;
            public const int Block3 = 0x7f08003a;
            public const int Block4 = 0x7f08003b;
            public const int Block5 = 0x7f08003c;
            public const int Block6 = 0x7f08003d;
            public const int Block7 = 0x7f08003e;
            public const int DeleteFmcReasonButton = 0x7f080034;
            public const int FindMyCowSendButtonSend = 0x7f08001c;
            public const int FindMyCowSendButtonStartDate = 0x7f080015;
            public const int FindMyCowSendButtonStartTime = 0x7f080017;
            public const int FindMyCowSendEditTextDuration = 0x7f080019;
            public const int FindMyCowSendSpinnerReason = 0x7f08001b;
            public const int FindMyCowSendTextViewDuration = 0x7f080018;
            public const int FindMyCowSendTextViewReason = 0x7f08001a;
            public const int FindMyCowSendTextViewStartDate = 0x7f080014;
            public const int FindMyCowSendTextViewStartTime = 0x7f080016;
            public const int FmcRowIconImageView = 0x7f080035;
            public const int FmcRowTextView = 0x7f080036;
            public const int FmcRowTextView2 = 0x7f080037;
            public const int PopupEditText = 0x7f080040;
            public const int PopupListView = 0x7f08003f;
            public const int TabLayout = 0x7f080003;
            public const int button_find_my_cow = 0x7f080013;
            public const int clearViewInput = 0x7f080006;
            public const int device_done_done_at_textview = 0x7f08002c;
            public const int device_done_key1 = 0x7f08002d;
            public const int device_done_key2 = 0x7f08002e;
            public const int device_done_key3 = 0x7f08002f;
            public const int device_done_key4 = 0x7f080030;
            public const int device_done_key5 = 0x7f080031;
            public const int device_done_key6 = 0x7f080032;
            public const int device_done_key7 = 0x7f080033;
            public const int device_done_name_textview = 0x7f08002a;
            public const int device_done_reason_textview = 0x7f08002b;
            public const int findMyCowLocateNextButton = 0x7f080009;
            public const int findmycow_hwsw_version_textview_hardware_var = 0x7f080029;
            public const int findmycow_hwsw_version_textview_software_var = 0x7f080028;
            public const int fmc_row_holder = 0x7f080001;
            public const int fragmentView = 0x7f080002;
            public const int fragment_fmc_settings_button_defaults = 0x7f080027;
            public const int fragment_fmc_settings_checkbox_showgroupname = 0x7f080025;
            public const int fragment_fmc_settings_checkbox_visualsortstability = 0x7f080026;
            public const int fragment_fmc_settings_high = 0x7f080024;
            public const int fragment_fmc_settings_indicationview = 0x7f08001e;
            public const int fragment_fmc_settings_low = 0x7f080022;
            public const int fragment_fmc_settings_seek_green = 0x7f080020;
            public const int fragment_fmc_settings_seek_sensitivity = 0x7f080023;
            public const int fragment_fmc_settings_text_example = 0x7f08001d;
            public const int fragment_fmc_settings_text_green = 0x7f08001f;
            public const int fragment_fmc_settings_text_sensitivity = 0x7f080021;
            public const int imageview_find_my_cow_connect = 0x7f080012;
            public const int keyboardView = 0x7f08000a;
            public const int linearlayout_groups = 0x7f080011;
            public const int linearlayout_reasons = 0x7f08000f;
            public const int locateListDelete = 0x7f08000d;
            public const int menu_fmc_edit_reasons = 0x7f080041;
            public const int placeholder = 0x7f080007;
            public const int searchViewInput = 0x7f080005;
            public const int selectedAnimals = 0x7f080008;
            public const int text1 = 0x7f08000b;
            public const int text2 = 0x7f08000c;
            public const int textview_groups = 0x7f080010;
            public const int textview_reasons = 0x7f08000e;
            public const int toolbar = 0x7f080000;
            public const int viewPager = 0x7f080004;
        }

        public partial class Layout
        {
            public const int activity_cow_details = 0x7f030000;
            public const int activity_fragment_host = 0x7f030001;
            public const int CowDetailsTabsFragmentLayout = 0x7f030002;
            public const int FindMyCowLocateFragment = 0x7f030003;
            public const int FindMyCowLocateListItem = 0x7f030004;
            public const int FindMyCowPopup = 0x7f030005;
            public const int FindMyCowStart = 0x7f030006;
            public const int fragment_client_fmc_send = 0x7f030007;
            public const int fragmentfmcsettings = 0x7f030008;
            public const int layout_findmycow_list_animal_done = 0x7f030009;
            public const int list_item_fmc_reason = 0x7f03000a;
            public const int list_item_fmc_row = 0x7f03000b;
            public const int LocateListViewLayout = 0x7f03000c;
            public const int popup_select_list_with_input = 0x7f03000d;
            public const int tabs = 0x7f03000e;
            public const int toolbar = 0x7f03000f;
            public const int waiting_indicator = 0x7f030010;
        }

        public partial class Menu
        {
            public const int client_fmc_send = 0x7f070000;
        }

        public partial class Raw
        {
            public const int cow_alarm = 0x7f060000;
            public const int heat_cow = 0x7f060001;
            public const int Short = 0x7f060002;
        }

        public partial class Xml
        {
            public const int device_filter = 0x7f050000;
            public const int numeric_keyboard_six = 0x7f050001;
        }
    }
}

namespace BradaRio.Droid
{
    public class Resource : global::BradaRio.Resource
    {
    }
}
