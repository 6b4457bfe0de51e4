// Stands in for the ABP package Volo.Abp.EntityFrameworkCore (the exception lives in Volo.Abp.Data
// in ABP), which NuGet does not serve here. Own code: what a stale concurrency stamp raises.
using System;

namespace Volo.Abp.Data;

public class AbpDbConcurrencyException : AbpException
{
    public AbpDbConcurrencyException()
    {
    }

    public AbpDbConcurrencyException(string message)
        : base(message)
    {
    }

    public AbpDbConcurrencyException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
