/* Stand-in for the sign-in SDK LsfSdk.dll: nobody is ever signed in. */
int Init(const char *realm, void *login_listener, void *logout_listener) { return 0; }
int GetLoginStatus(const char *realm) { return 0; }
const char *GetST(const char *realm) { return ""; }
const char *GetLsfUserName(const char *realm) { return ""; }
const char *GetLsfUserId(const char *realm) { return ""; }
