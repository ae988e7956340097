/*
 * Stand-in for Windows' Advapi32.dll under Mono on Linux (built as libAdvapi32.so): the CryptoAPI
 * calls that Encryption.ComputeHashGuid makes. It makes CALG_MD5 hashes only, handing on to
 * OpenSSL's libcrypto. As in the managed declarations, DWORDs are 32-bit unsigned ints, and BOOL
 * results are ints.
 */
#include <openssl/evp.h>

#define CALG_MD5 0x8003
#define HP_HASHVAL 2

/* A verify-only context holds no state: every caller gets this one handle. */
static int s_context;

int CryptAcquireContextW(void **phProv, const void *szContainer, const void *szProvider,
                         unsigned int dwProvType, unsigned int dwFlags)
{
    *phProv = &s_context;
    return 1;
}

int CryptReleaseContext(void *hProv, unsigned int dwFlags)
{
    return hProv == &s_context;
}

int CryptCreateHash(void *hProv, unsigned int Algid, void *hKey, unsigned int dwFlags, void **phHash)
{
    EVP_MD_CTX *ctx;
    if (hProv != &s_context || Algid != CALG_MD5)
        return 0;
    ctx = EVP_MD_CTX_new();
    if (ctx == NULL || !EVP_DigestInit_ex(ctx, EVP_md5(), NULL))
    {
        EVP_MD_CTX_free(ctx);
        return 0;
    }
    *phHash = ctx;
    return 1;
}

int CryptHashData(void *hHash, const unsigned char *pbData, unsigned int dwDataLen, unsigned int dwFlags)
{
    return EVP_DigestUpdate((EVP_MD_CTX *)hHash, pbData, dwDataLen);
}

int CryptGetHashParam(void *hHash, unsigned int dwParam, unsigned char *pbData, unsigned int *pdwDataLen,
                      unsigned int dwFlags)
{
    unsigned int length = 0;
    if (dwParam != HP_HASHVAL || *pdwDataLen < (unsigned int)EVP_MD_size(EVP_md5()))
        return 0;
    if (!EVP_DigestFinal_ex((EVP_MD_CTX *)hHash, pbData, &length))
        return 0;
    *pdwDataLen = length;
    return 1;
}

int CryptDestroyHash(void *hHash)
{
    EVP_MD_CTX_free((EVP_MD_CTX *)hHash);
    return 1;
}
