/*
 * Keeps the current selection of senior, Pfleger and Bezugsperson ids, their display names loaded
 * from the database, and a SelectionMode derived from a format key and a content key. State
 * changes go through Apply, which maps the open generic definition of each action record to a
 * private handler and invokes that handler's closed form by reflection. Handlers may issue further
 * actions, so Apply is re-entrant. Property names are queued instead of raised, and
 * PropertyChanged fires for the queue only when the outermost running Apply returns. Database
 * updates for the three entity tables arrive through HandleUpdate and reload a cached name when
 * its id is the current first selection; the constructor subscribes for them and Dispose
 * unsubscribes.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Web;

namespace Ixletor.App.Services
{
    /// <summary>
    /// Implements IHandleUpdate once per entity type so that one instance can be subscribed to all
    /// three update streams.
    /// </summary>
    public class StateContainer : INotifyPropertyChanged,
        IHandleUpdate<TblSenior>, IHandleUpdate<TblBezugspersonen>, IHandleUpdate<TblPfleger>,
        IDisposable
    {
        private readonly DataContext _dataContext;
        /// <summary>
        /// Maps an open generic action type such as SetPropertyAction&lt;&gt; to its generic
        /// private handler; Apply closes that method over the action's type arguments.
        /// </summary>
        private readonly Dictionary<Type, MethodInfo> _genericAction2MethodInfoMap;
        /// <summary>
        /// Property names waiting to be raised; entries may repeat, and each entry raises one event
        /// when flushed.
        /// </summary>
        private ConcurrentBag<string> _notifyNotifyPropertyChangedBag = [];
        /// <summary>
        /// Used only as a counter: each running Apply adds one unique entry and removes one when it
        /// ends, so the bag is empty only when no Apply is in progress, concurrent ones included.
        /// </summary>
        private ConcurrentBag<string> _lockNotifyPropertyChangedBag = [];


        public bool IsSelectOpen { get; private set; } = true;

        /// <summary>
        /// The id arrays are never null, because the Set...Ids methods replace null with an empty
        /// array.
        /// </summary>
        public int[] SeniorIds { get; private set; } = [];
        public int[] PflegerIds { get; private set; } = [];
        public int[] PersonIds { get; private set; } = [];


        private string _contentKey;
        private string _formatKey;
        private ValueTuple<string, string>[] _formulare = [];

        public StateContainer(DataContext dataContext)
        {
            MethodInfo GetMethodInfo(string name)
            {
                return GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            }
            _dataContext = dataContext;
            _dataContext.Subscribe<TblSenior>(this);
            _dataContext.Subscribe<TblBezugspersonen>(this);
            _dataContext.Subscribe<TblPfleger>(this);
            this._genericAction2MethodInfoMap = new Dictionary<Type, MethodInfo>()
            {
                { typeof(SetPropertyAction<>), GetMethodInfo(nameof(ApplySetPropertyAction)) },
                { typeof(AddEntryAction<>), GetMethodInfo(nameof(ApplyAddEntryAction)) },
                { typeof(RemoveEntryAction<>), GetMethodInfo(nameof(ApplyRemoveEntryAction)) },
            };
        }

        /// <summary>
        /// Any non-null action must be one of the three generic records: a non-generic type throws
        /// NotSupportedException, and a generic type whose definition is not in the map throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        public async Task Apply(IStateChangeAction action)
        {
            if (action == null) return;
            // Registers this call as in progress; nested calls made by the handler add their own
            // entries, so only the outermost call sees the bag empty afterwards.
            this._lockNotifyPropertyChangedBag.Add($"{Guid.NewGuid()}");
            var type = action.GetType();
            try
            {
                if (action is IStateChangeAction gaction && type.IsGenericType &&
                    this._genericAction2MethodInfoMap[type.GetGenericTypeDefinition()] is { } methodInfo)
                {
                    // Example: a SetPropertyAction<string> closes ApplySetPropertyAction over
                    // string. The returned Task is awaited so any nested actions finish before
                    // this call's entry is removed.
                    var result = methodInfo.MakeGenericMethod(type.GetGenericArguments()).Invoke(this, [action]);
                    if (result is Task task) await task;
                }
                else throw new NotSupportedException($"Unsupported state change action: {type.Name}");
            }
            finally
            {
                // Removal runs even when the handler throws, but the exception then skips the
                // flush below, and the queued names wait for the next outermost Apply.
                this._lockNotifyPropertyChangedBag.TryTake(out var _);
            }
            if (this._lockNotifyPropertyChangedBag.IsEmpty)
            {
                // Events are raised from a snapshot of a queue that is already cleared, so an
                // Apply called from a handler flushes its own names.
                var args = this._notifyNotifyPropertyChangedBag.ToArray();
                this._notifyNotifyPropertyChangedBag.Clear();
                foreach (var arg in args)
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(arg));
                }
            }
        }

        private async Task ApplyAddEntryAction<T>(AddEntryAction<T> action)
        {
            // Null entries are ignored; for value types such as int this check never matches.
            if (action.Add == null) return;
            var propInfo = GetMemberInfo(action.Expression);
            // Builds a new array rather than changing the current one, and duplicates are kept.
            // Example: SeniorIds [3] with Add 5 gives [3, 5]; a null property gives [5].
            T[] value = propInfo.GetValue(this) is IEnumerable<T> current ? [.. current.Append(action.Add)] : [action.Add];
            // Goes through Apply again as a SetPropertyAction<T[]>, so int[] selections reach the
            // Set...Ids methods and their notifications stay in the current batch.
            await Apply(SetPropertyAction.Create(action.Expression, value));
        }
        private async Task ApplyRemoveEntryAction<T>(RemoveEntryAction<T> action)
        {
            if (action.Remove == null) return;
            var propInfo = GetMemberInfo(action.Expression);
            // Removes every entry equal to Remove, not only the first. Example: [3, 5, 3] minus 3
            // gives [5]. A null property gives an empty array.
            T[] newValue = propInfo.GetValue(this) is IEnumerable<T> current ? [.. current.Where(x => !x.Equals(action.Remove))] : [];
            await Apply(SetPropertyAction.Create(action.Expression, newValue));
        }
        private async Task ApplySetPropertyAction<T>(SetPropertyAction<T> action)
        {
            var propInfo = GetMemberInfo(action.Expression);
            // The singular id properties are read-only views of the arrays, so a value for one of
            // them becomes a one-element array and null becomes an empty one. Example: Create(x =>
            // x.SeniorId, 7) sets SeniorIds to [7].
            if (typeof(T) == typeof(int) || typeof(T) == typeof(int?))
            {
                switch (propInfo.Name)
                {
                    case nameof(SeniorId):
                        await SetSeniorIds((action.NewValue as int?) is { } seniorId ? [seniorId] : []);
                        return;
                    case nameof(PflegerId):
                        await SetPflegerIds((action.NewValue as int?) is { } pflegerId ? [pflegerId] : []);
                        return;
                    case nameof(PersonId):
                        await SetPersonIds((action.NewValue as int?) is { } personId ? [personId] : []);
                        return;
                }
            }
            // Arrays for the three id properties go through their setters, which compare by
            // content and reload the name.
            if (typeof(T) == typeof(int[]))
            {
                switch (propInfo.Name)
                {
                    case nameof(SeniorIds):
                        await SetSeniorIds(action.NewValue as int[]);
                        return;
                    case nameof(PflegerIds):
                        await SetPflegerIds(action.NewValue as int[]);
                        return;
                    case nameof(PersonIds):
                        await SetPersonIds(action.NewValue as int[]);
                        return;
                }
            }
            // Any other property is written by reflection, which also reaches private setters such
            // as FormatKey's, and that setter recomputes SelectionMode.
            var oldValue = propInfo.GetValue(this);

            if (oldValue == null && action.NewValue == null) return;
            // Equals on the old value decides whether anything changed; for arrays this is
            // reference identity.
            if (oldValue != null && oldValue.Equals(action.NewValue)) return;

            propInfo.SetValue(this, action.NewValue);
            OnPropertyChanged(propInfo.Name);
        }

        /// <summary>
        /// Accepts x =&gt; x.Prop and the Convert-wrapped form that appears when the value is
        /// converted to the lambda's return type; any other body shape, or a field, yields null.
        /// </summary>
        private static PropertyInfo GetMemberInfo(LambdaExpression lambda)
        {
            MemberExpression? memberExpr = null;

            if (lambda.Body.NodeType == ExpressionType.Convert)
            {
                memberExpr = ((UnaryExpression)lambda.Body).Operand as MemberExpression;
            }
            else if (lambda.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpr = lambda.Body as MemberExpression;
            }


            return memberExpr?.Member as PropertyInfo;
        }

        private async Task SetSeniorIds(int[] ids)
        {
            // Null is treated as no selection.
            ids ??= [];
            // Compares element by element in order, so [1, 2] and [2, 1] count as a change, while
            // an equal copy does nothing, not even a name reload.
            if (!SeniorIds.SequenceEqual(ids))
            {
                SeniorIds = ids;
                // SeniorId is derived from the first element, so its name is queued along with the
                // array's.
                OnPropertyChanged(nameof(SeniorId));
                OnPropertyChanged(nameof(SeniorIds));
                // Runs after the ids are stored because SetSeniorName reads SeniorId.
                await SetSeniorName();
            }
        }
        private async Task SetPersonIds(int[] ids)
        {
            ids ??= [];
            if (!PersonIds.SequenceEqual(ids))
            {
                PersonIds = ids;
                OnPropertyChanged(nameof(PersonId));
                OnPropertyChanged(nameof(PersonIds));
                await SetPersonName();
            }
        }
        private async Task SetPflegerIds(int[] ids)
        {
            ids ??= [];
            if (!PflegerIds.SequenceEqual(ids))
            {
                PflegerIds = ids;
                OnPropertyChanged(nameof(PflegerId));
                OnPropertyChanged(nameof(PflegerIds));
                await SetPflegerName();
            }
        }

        private async Task SetPflegerName()
        {
            // Id 0 covers both an empty selection and a first element of 0; in either case the
            // name is cleared without a database query.
            if (PflegerId == 0)
            {
                await Apply(SetPropertyAction.Create(x => x.PflegerName, string.Empty));
                return;
            }
            // The unit of work is disposed when the method returns, after the name has been
            // applied.
            using var uow = await this._dataContext.GetUow();
            // A missing row gives " " for the name, made of the null parts and the separator.
            TblPfleger pfleger = await uow.GetTdLock(() => uow.Context.TblPflegers.Where(x => x.PflegerId == PflegerId).AsNoTracking().FirstOrDefaultAsync());
            // Setting the name through Apply queues its notification into the batch of the action
            // that changed the id.
            await Apply(SetPropertyAction.Create(x => x.PflegerName, $"{pfleger?.Nachname} {pfleger?.Vorname}"));
        }
        private async Task SetSeniorName()
        {
            if (SeniorId == 0)
            {
                await Apply(SetPropertyAction.Create(x => x.SeniorName, string.Empty));
                return;
            }
            using var uow = await this._dataContext.GetUow();
            TblSenior senior = await uow.GetTdLock(() => uow.Context.TblSeniors.Where(x => x.SeniorId == SeniorId).AsNoTracking().FirstOrDefaultAsync());
            // Unlike the Pfleger and person names, a missing senior row yields an empty name
            // through the null fallback.
            await Apply(SetPropertyAction.Create(x => x.SeniorName, senior?.GetName() ?? string.Empty));
        }
        private async Task SetPersonName()
        {
            if (PersonId == 0)
            {
                await Apply(SetPropertyAction.Create(x => x.PersonName, string.Empty));
                return;
            }
            using var uow = await this._dataContext.GetUow();
            TblBezugspersonen person = await uow.GetTdLock(() => uow.Context.TblBezugspersonens.Where(x => x.BpersonId == PersonId).AsNoTracking().FirstOrDefaultAsync());
            await Apply(SetPropertyAction.Create(x => x.PersonName, $"{person?.Nachname} {person?.Vorname}"));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Queues rather than raises, so the event fires when the outermost Apply finishes. Without
        /// an argument, the caller's member name is used.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            this._notifyNotifyPropertyChangedBag.Add(propertyName);
        }

        public bool IsPersonMultiSelect
        {
            // True only when every bit of AddressMultiple is set in SelectionMode.
            get => (this.SelectionMode & SelectionMode.AddressMultiple) == SelectionMode.AddressMultiple;
            private set
            {
                // Does nothing unless the current mode allows address selection. True adds both
                // address flags; false clears both and restores AddressSingle. Example:
                // SeniorSingle | AddressSingle with true becomes SeniorSingle | AddressSingle |
                // AddressMultiple.
                if ((this.SelectionMode & SelectionMode.AddressSingle) != 0)
                {
                    this.SelectionMode = value ? this.SelectionMode | (SelectionMode.AddressSingle | SelectionMode.AddressMultiple) :
                                    (this.SelectionMode & ~(SelectionMode.AddressSingle | SelectionMode.AddressMultiple)) | SelectionMode.AddressSingle;
                }
            }
        }
        public bool IsSeniorMultiSelect
        {
            get => (this.SelectionMode & SelectionMode.SeniorMultiple) == SelectionMode.SeniorMultiple;
            private set
            {
                // Same rule as IsPersonMultiSelect, applied to the senior flags.
                if ((this.SelectionMode & SelectionMode.SeniorSingle) != 0)
                {
                    this.SelectionMode = value ? this.SelectionMode | (SelectionMode.SeniorSingle | SelectionMode.SeniorMultiple) :
                                    (this.SelectionMode & ~(SelectionMode.SeniorSingle | SelectionMode.SeniorMultiple)) | SelectionMode.SeniorSingle;
                }
            }
        }
        public bool IsPflegerMultiSelect
        {
            get => (this.SelectionMode & SelectionMode.PflegerMultiple) == SelectionMode.PflegerMultiple;
            private set
            {
                // Same rule for the Pfleger flags; nothing changes when PflegerSingle is absent.
                if ((this.SelectionMode & SelectionMode.PflegerSingle) != 0)
                {
                    this.SelectionMode = value ? this.SelectionMode | (SelectionMode.PflegerSingle | SelectionMode.PflegerMultiple) :
                                    (this.SelectionMode & ~(SelectionMode.PflegerSingle | SelectionMode.PflegerMultiple)) | SelectionMode.PflegerSingle;
                }
            }
        }

        public string FormatKey
        {
            get => _formatKey; private set
            {
                _formatKey = value;
                // Recomputed from both keys on every set, so any multi-select flags added through
                // the Is...MultiSelect setters are replaced.
                this.SelectionMode = GetSelectionMode(_formatKey, ContentKey);
            }
        }

        public SelectionMode SelectionMode { get; private set; }
        public SelectionMode PreferedSelctionMode { get; set; }
        public string ContentKey
        {
            get => _contentKey; private set
            {
                _contentKey = value;
                // Reads the format key from its field, so when ContentKey is set before FormatKey,
                // the later FormatKey set recomputes the mode from both keys.
                this.SelectionMode = GetSelectionMode(_formatKey, _contentKey);
            }
        }
        public string? SeniorName { get; private set; }
        public string? PersonName { get; private set; }
        public string? PflegerName { get; private set; }

        /// <summary>
        /// Gives 0 when nothing is selected; with several ids, only the first counts here and in
        /// the name lookups.
        /// </summary>
        public int SeniorId => this.SeniorIds.FirstOrDefault();
        public int PersonId => this.PersonIds.FirstOrDefault();
        public int PflegerId => this.PflegerIds.FirstOrDefault();
        /// <summary>
        /// Falls back to an empty array if the field is null.
        /// </summary>
        public (string FormularKey, string FormularName)[] Formulare => this._formulare ?? [];


        public SelectionMode GetSelectionMode()
        {
            return GetSelectionMode(FormatKey, ContentKey);
        }
        /// <summary>
        /// Keys are matched by exact, case-sensitive string comparison, and a null or unknown
        /// format key gives None. Example: "FFPflegerVerwaltung" with "padresse" gives
        /// PflegerSingle | AddressSingle; with any other content key it gives PflegerSingle.
        /// </summary>
        private static SelectionMode GetSelectionMode(string formatKey, string contentKey)
        {
            return formatKey switch
            {
                "FFKlientVerwaltung" when contentKey == "kvadresse" => SelectionMode.SeniorSingle | SelectionMode.AddressSingle,
                "FFKlientVerwaltung" => SelectionMode.SeniorSingle,
                "FFPflegerVerwaltung" when contentKey == "padresse" => SelectionMode.PflegerSingle | SelectionMode.AddressSingle,
                "FFPflegerVerwaltung" => SelectionMode.PflegerSingle,
                "FFBPersonVerwaltung" => SelectionMode.AddressSingle,
                "FFDrucken" => GetPrintModeSelect(contentKey),
                "FFBDatenmeldung" when contentKey == "DatenmeldungBearbeiten" => SelectionMode.SeniorSingle,
                _ => SelectionMode.None,
            };

            // Only the print format allows multiple selection: "dAdressen" allows several seniors
            // and addresses, and "dKlientendaten" allows several seniors.
            static SelectionMode GetPrintModeSelect(string contentKey)
            {
                return contentKey switch
                {
                    "dAdressen" => SelectionMode.SeniorMultiple | SelectionMode.AddressMultiple,
                    "dKlientendaten" => SelectionMode.SeniorMultiple,
                    _ => SelectionMode.None,
                };
            }
        }
        public SelectionMode GetRequiredSelectionMode()
        {
            return GetRequiredSelectionMode(FormatKey, ContentKey);
        }
        /// <summary>
        /// Returns the minimum selection a view needs, which can be less than GetSelectionMode
        /// allows. "FFDrucken" requires nothing although it may allow multiple seniors, and the
        /// address variants of the first two formats require only their single entity.
        /// </summary>
        private static SelectionMode GetRequiredSelectionMode(string formatKey, string contentKey)
        {
            return formatKey switch
            {
                "FFKlientVerwaltung" => SelectionMode.SeniorSingle,
                "FFPflegerVerwaltung" => SelectionMode.PflegerSingle,
                "FFBPersonVerwaltung" => SelectionMode.AddressSingle,
                "FFDrucken" => SelectionMode.None,
                "FFBDatenmeldung" when contentKey == "DatenmeldungBearbeiten" => SelectionMode.SeniorSingle,
                _ => SelectionMode.None,
            };
        }

        public async Task HandleUpdate(TblSenior entity)
        {
            // Only an update to the first selected senior reloads the name; all other updates are
            // ignored.
            if (entity.SeniorId == this.SeniorId)
                await SetSeniorName();
        }

        public async Task HandleUpdate(TblBezugspersonen entity)
        {
            if (entity.BpersonId == this.PersonId)
                await SetPersonName();
        }

        public async Task HandleUpdate(TblPfleger entity)
        {
            if (entity.PflegerId == this.PflegerId)
                await SetPflegerName();
        }

        /// <summary>
        /// Only unsubscribes; the data context itself is not disposed here.
        /// </summary>
        public void Dispose()
        {
            // The subscriptions made in the constructor are removed here.
            this._dataContext.UnSubscribe<TblSenior>(this);
            this._dataContext.UnSubscribe<TblBezugspersonen>(this);
            this._dataContext.UnSubscribe<TblPfleger>(this);
        }
    }

    public static class SetPropertyAction
    {
        /// <summary>
        /// Lets T be inferred from the lambda and the value, so callers can write
        /// SetPropertyAction.Create(x =&gt; x.SeniorName, name).
        /// </summary>
        public static SetPropertyAction<T> Create<T>(Expression<Func<StateContainer, T>> expression, T newValue)
            => new(expression, newValue);
    }

    /// <summary>
    /// Expression names the target property on StateContainer; ApplySetPropertyAction reads it with
    /// GetMemberInfo and never compiles it.
    /// </summary>
    public record SetPropertyAction<T>(Expression<Func<StateContainer, T>> Expression, T NewValue)
        : IStateChangeAction;

    public static class AddEntryAction
    {
        public static AddEntryAction<T> Create<T>(Expression<Func<StateContainer, T[]>> expression, T add)
            => new(expression, add);
    }

    /// <summary>
    /// Expression must select an array property; the handler turns the addition into a
    /// SetPropertyAction carrying the whole new array.
    /// </summary>
    public record AddEntryAction<T>(Expression<Func<StateContainer, T[]>> Expression, T Add)
        : IStateChangeAction;

    public static class RemoveEntryAction
    {
        public static RemoveEntryAction<T> Create<T>(Expression<Func<StateContainer, T[]>> expression, T remove)
            => new(expression, remove);
    }

    /// <summary>
    /// Removal compares entries with Equals and drops every match.
    /// </summary>
    public record RemoveEntryAction<T>(Expression<Func<StateContainer, T[]>> Expression, T Remove)
        : IStateChangeAction;
}
