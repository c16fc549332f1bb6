namespace Garsaro.Droid
{
    public static class DroidConsts
    {
        // Actions
        public const string ActionRunAlarm = "garsaro.nanoserviceintent.ACTION_ALARM";
        public const string ActionUploadResult = "garsaro.nanoserviceintent.ACTION_UPLOAD_RESULT";
        public const string ActionPush = "com.garsaro.ACTION_PUSH";
        public const string ActionStartFG = "com.garsaro.addon.ACTION_START_FG";
        public const string ActionScan = "com.garsaro.addon.ACTION_SCAN";
        public const string ActionStop = "com.garsaro.addon.ACTION_STOP";
        public const string ActionClearData = "com.garsaro.addon.ACTION_CLEARDATA";
        public const string ActionBackgroundMainActivity = "com.garsaro.addon.MAIN_ACTIVITY";
        public const string ActionFixPermissions = "com.garsaro.addon.FIX_PERMISSIONS";

        // Keys
        public const string KeyUploadUploadResult = "uploadresult";
        public const string KeyUploadRatio = "ratio";
        public const string KeyScanConfig = "config";
        public const string KeyScanInfo = "info";
        public const string KeyScanRatio = "ratio";
        public const string KeyLocation = "location";
        public const string KeyLanguage = "lang";
        public const string KeyVersion = "version";
        public const string KeyVersionName = "versionname";

        // Preference Keys
        public const string PreferenceKeyLastScan = "lastscantime";
        public const string PreferenceKeyLastCount = "lastcount";

        // Permissions
        public const string PermissionKeys = "permissionkeys";


        // Apps & classes
        public const string BackgroundApp = "com.garsaro.addon";
        public const string BackgroundAppPermActivity = "com.garsaro.addon.permactivity";
        public const string BackgroundServiceClass = "com.garsaro.addon.bgservice";
        public const string BackgroundServiceProcess = "com.garsaro.addon.process";
        public const string ForegroundServiceClass = "com.garsaro.addon.fgservice";
        public const string LocationServiceClass = "com.garsaro.addon.locationservice";

        public const string ForegroundApp = "com.garsaro.app";
        public const string ForegroundIntentServiceClass = "com.garsaro.app.intentservice";
        public const string ForegroundAppServiceClass = "com.garsaro.app.service";
        public const string ForegroundAppMainActivity = "com.garsaro.app.mainactivity";
        public const string ForegroundAppPermActivity = "com.garsaro.app.permactivity";
        public const string NanoDeviceAdminReceiverClassName = "com.garsaro.app.AdminReceiver";

        // Messages
        public const int BackgroundMessageUpdateConfig = 9000;
        public const int BackgroundMessageScan = 9001;
        public const int BackgroundMessageClearCache = 9002;
    }
}
