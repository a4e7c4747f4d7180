/*
 * Sync source values listed alphabetically rather than numerically, so use the explicit numbers:
 * together they cover 0 through 0x12 (18), each value used exactly once.
 */
namespace RedNetBusinessLayerLib
{
    public enum eIBusinessLayerSync_t
    {
        kIBusinessLayerSyncAdat = 5,
        kIBusinessLayerSyncAes0 = 0,
        kIBusinessLayerSyncAes1 = 1,
        kIBusinessLayerSyncAes2 = 2,
        kIBusinessLayerSyncAes3 = 3,
        kIBusinessLayerSyncAesAny = 4,
        kIBusinessLayerSyncArx0 = 8,
        kIBusinessLayerSyncArx1 = 9,
        kIBusinessLayerSyncArx2 = 10,
        kIBusinessLayerSyncArx3 = 11,
        kIBusinessLayerSyncBaseRate = 0x11,
        kIBusinessLayerSyncInternal = 12,
        /// <summary>
        /// At 0x12 (18), Items is the largest value and equals the count of the other eighteen
        /// members.
        /// </summary>
        kIBusinessLayerSyncItems = 0x12,
        kIBusinessLayerSyncLoop = 14,
        kIBusinessLayerSyncMadi = 15,
        kIBusinessLayerSyncSPDIF = 13,
        kIBusinessLayerSyncTdif = 6,
        kIBusinessLayerSyncUnitRate = 0x10,
        kIBusinessLayerSyncWc = 7
    }
}
