using System;

/// <summary>
/// Field order and types must keep matching the native layout when passed to platform calls.
/// </summary>
internal struct PROCESS_INFORMATION
{
  public IntPtr hProcess;
  public IntPtr hThread;
  public uint dwProcessId;
  public uint dwThreadId;
}

internal struct SECURITY_ATTRIBUTES
{
  public uint nLength;
  public IntPtr lpSecurityDescriptor;
  /// <summary>
  /// Initialise nLength to the marshalled size of this struct before passing it.
  /// </summary>
  public bool bInheritHandle;
}

internal enum SECURITY_IMPERSONATION_LEVEL
{
  SecurityAnonymous = 0,
  SecurityIdentification = 1,
  SecurityImpersonation = 2,
  SecurityDelegation = 3,
}

internal enum TOKEN_TYPE
{
  TokenPrimary = 1,
  TokenImpersonation = 2,
}
