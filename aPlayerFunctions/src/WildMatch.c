/* The native part of aPlayerFunctions: WildMatch, imported by PlayList with DllImport. */

/* Returns 1 when the whole String matches Pattern, else 0. '*' matches any run of characters,
   none included; every other character matches itself. Compares bytes, so UTF-8 text matches
   exactly. On a mismatch after a '*', that star takes one more character and matching resumes. */
int WildMatch(const char *Pattern, const char *String)
{
    const char *AfterStar = 0;
    const char *StarString = 0;

    while (*String)
    {
        if (*Pattern == '*')
        {
            AfterStar = ++Pattern;
            StarString = String;
        }
        else if (*Pattern == *String)
        {
            Pattern++;
            String++;
        }
        else if (AfterStar)
        {
            Pattern = AfterStar;
            String = ++StarString;
        }
        else
        {
            return 0;
        }
    }
    while (*Pattern == '*')
        Pattern++;
    return *Pattern == 0;
}
