namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Which menu executions of a module are written to the audit trail.
    /// </summary>
    public enum AUDITTRAIL_STATE
    {
        DontAuditTrail = 0,
        AuditTrailEventForReadOnly = 1,
        AuditTrailEventForReadAndWrite = 2
    }
}
