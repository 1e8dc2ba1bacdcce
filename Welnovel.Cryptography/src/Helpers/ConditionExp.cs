namespace Welnovel.Cryptography.Helpers
{
}
