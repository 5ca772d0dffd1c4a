/* Stand-in for asescrypt.dll, the driver library of the USB licence key that Diss's UKey reads.
   There is no key here: LicenseData always reports no key (empty text, length 0), so UKey keeps
   its defaults and the licence refuses. The password argument is ignored. */
static unsigned short none[1] = { 0 };

void *LicenseData(const void *password, int *textLen)
{
    *textLen = 0;
    return none;
}

void DelString(void *p)
{
}
