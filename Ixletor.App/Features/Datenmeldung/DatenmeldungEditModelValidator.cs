/*
 * Validates the edit model, requiring PflegegeldGesetzStufe to be non-empty.
 */
using FluentValidation;

namespace Ixletor.App.Features.Datenmeldung;

public class DatenmeldungEditModelValidator : AbstractValidator<DatenmeldungEditModel>
{
    public DatenmeldungEditModelValidator()
    {
        RuleFor(x => x.PflegegeldGesetzStufe).NotEmpty();
    }
}
