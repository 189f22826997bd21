namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Stored as a short with pinned values. The SSO members 5 to 8 mirror the non-SSO kinds:
    /// global, domain, LDAP and participant.
    /// </summary>
    public enum UserType : short
    {
        /// <summary>
        /// Staff user from EQL or a cloud staff user.
        /// </summary>
        NamedUser = 0,
        /// <summary>
        /// Staff user from a domain connector.
        /// </summary>
        DomainUser = 1,
        /// <summary>
        /// User who's registered.
        /// </summary>
        RegisteredUser = 2,
        /// <summary>
        /// Applicant.
        /// </summary>
        Participant = 3,
        /// <summary>
        /// LDAP repository user.
        /// </summary>
        LDAPAccount = 4,
        /// <summary>
        /// SSO (Security Assertion Markup Language) global repository user.
        /// </summary>
        SSOGlobalUser = 5,
        /// <summary>
        /// SSO (Security Assertion Markup Language) domain repository user.
        /// </summary>
        SSODomainUser = 6,
        /// <summary>
        /// SSO (Security Assertion Markup Language) LDAP repository user.
        /// </summary>
        SSOLDAPUser = 7,
        /// <summary>
        /// SSO (Security Assertion Markup Language) participant.
        /// </summary>
        SSOParticipant = 8,
    }
}
