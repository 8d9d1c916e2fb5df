using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Repositories;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The save-template dialog: the name typed and the description shown, with the active user's saved templates of
    /// the type, so that saving under a name that exists overwrites that template (<see cref="ExistingId"/>).
    /// </summary>
    public class SaveTemplateVm : ViewModelBase
    {
        private readonly TemplateType _templateType;
        private string _name;
        private string _description;

        public SaveTemplateVm(TemplateType templateType)
        {
            _templateType = templateType;
        }

        public List<HeliumTemplate> Templates { get; private set; } = new();

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>Reads the active user's templates of the type from the open library.</summary>
        public async Task Init()
        {
            Templates = await Task.Run(() =>
            {
                var connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
                using var rep = new GeneralRepository(new Connection(ServiceLocator.Instance.ConnectionData, connectionProps), HeliumGlobal.Instance);
                return rep.GetTemplates(_templateType);
            });
        }

        /// <summary>The id of the saved template with this name, or -1 when there is none.</summary>
        public int ExistingId(string name)
        {
            var template = Templates.FirstOrDefault(t => string.Equals(t.Description, name, StringComparison.CurrentCultureIgnoreCase));
            return template?.TemplateId ?? -1;
        }
    }
}
