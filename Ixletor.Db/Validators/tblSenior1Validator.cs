using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.Db.Validators;

/// <summary>Stammdaten of a client: the edit models validate through it; no caller asks for a rule.</summary>
public class tblSenior1Validator : AbstractValidator<TblSenior1>
{
}
