/*
 * Plain stand-in for the app's own encryption build of SQLite (the CEROD extension), which
 * ObnevioMobileDroid/src/Setup.cs reaches through [DllImport("libsqlite3")].
 *
 * This is NOT SQLite and holds no encryption: the extension is licence-bound, so this stand-in
 * never activates it, never encrypts or re-keys a file and never reports success.
 *   - sqlite3_activate_cerod does nothing (it is void; the pass phrase is not looked at).
 *   - sqlite3_encrypt_db and sqlite3_merge_db always refuse and leave the file untouched. Their
 *     callers (001 OfflineLookupManager.EncryptTable: 0 means failure; updateRC4LookupTable:
 *     only 1 means success) read 0 as "failed", so 0 is what they return. SQLITE_ERROR (1)
 *     would read as success there.
 */

#define CEROD_FAILED 0

__attribute__((visibility("default")))
void sqlite3_activate_cerod(const char *passPhrase)
{
    (void)passPhrase;
}

__attribute__((visibility("default")))
int sqlite3_encrypt_db(const char *database, const char *key, int keySize, int cerod_mode)
{
    (void)database; (void)key; (void)keySize; (void)cerod_mode;
    return CEROD_FAILED;
}

__attribute__((visibility("default")))
int sqlite3_merge_db(const char *database, const char *key, int keySize)
{
    (void)database; (void)key; (void)keySize;
    return CEROD_FAILED;
}
