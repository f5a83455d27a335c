using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Import.Validators;

namespace DALRETRO.Infrastructure.Import
{
    public partial class CellDataType
    {
        partial void ValidateByParameter()
        {
            var info = Column == null ? null : Column.ParameterInfo;
            if (info == null)
                return;

            switch (info.ParameterType)
            {
                case ParameterType.MarkingCodes:
                    MarkingCodesValidator.Validate(this);
                    break;
                case ParameterType.ContainerNumber:
                    ContainerNumbersValidator.Validate(this);
                    break;
                case ParameterType.ContainerFullIndicatorCode:
                    ContainerFullIndicatorValidator.Validate(this);
                    break;
                case ParameterType.ContainerFullIndicator:
                    ContainerFullIndicatorValidator.ValidateLegacy(this);
                    break;
            }
        }
    }
}
