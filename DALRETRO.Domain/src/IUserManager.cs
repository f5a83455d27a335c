using System.Collections.Generic;
using DALRETRO.Domain.Models.Authorize;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Менеджер пользователей. Реализует работу с пользователями.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// Аутентификация пользователя
        /// </summary>
        /// <param name="userName">Имя пользователя</param>
        /// <param name="openPassword">Открытые пароль пользователя</param>
        bool Login(string userName, string openPassword);

        /// <summary>
        /// Попытка аутентификации пользователя
        /// </summary>
        /// <param name="userName">Логин</param>
        /// <param name="openPassword">Открытый пароль</param>
        /// <param name="error">Сообщение об ошибке</param>
        /// <returns>true если аутентификация прошла успешно</returns>
        bool TryLogin(string userName, string openPassword, out string error);

        /// <summary>
        /// Сбросить аутентификацию
        /// </summary>
        void Logout();

        /// <summary>
        /// Пользователь уже вошёл?
        /// </summary>
        bool IsUserLoggedIn { get; }

        /// <summary>
        /// Проверка аутентификации пользователя (вход/повторный вход)
        /// </summary>
        void CheckForuserLogin();

        /// <summary>
        /// Текущая сессия.
        /// </summary>
        Session CurrentSession { get; }

        /// <summary>
        /// Текущий пользователь.
        /// </summary>
        User CurrentUser { get; }

        /// <summary>
        /// Список пользователей имеющих доступ в программу
        /// </summary>
        List<User> GetUsers();

        /// <summary>
        /// Список возможных ролей пользователя
        /// </summary>
        List<Role> GetRoles();

        /// <summary>
        /// Все пользователи системы
        /// </summary>
        List<User> GetAllUsers();

        /// <summary>
        /// Найти пользователя по имени.
        /// </summary>
        /// <param name="name">Имя пользователя</param>
        /// <returns>Пользователь</returns>
        User GetUserByName(string name);

        /// <summary>
        /// Пользователь с заданным именем существует?
        /// </summary>
        /// <param name="name">Имя пользователя</param>
        bool IsUserExists(string name);

        /// <summary>
        /// Новый пользователь
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="role">Роль</param>
        /// <param name="password">Пароль</param>
        /// <param name="isAllowEditSpr">Разрешены изменения в справочниках</param>
        User CreateUser(string name, Role role, string password, bool isAllowEditSpr);

        /// <summary>
        /// Создаем хеш пароля
        /// </summary>
        /// <param name="id">Уникальный идентификатор пользователя</param>
        /// <param name="password">Пароль</param>
        /// <returns>Пароль в кодированном виде</returns>
        string GetHashMD5(System.Guid id, string password);

        /// <summary>
        /// Сохраняем пароль
        /// </summary>
        /// <param name="user">Учетная запись</param>
        /// <param name="password">Пароль</param>
        void CreatePassword(User user, string password);

        /// <summary>
        /// Все активные администраторы системы
        /// </summary>
        List<User> GetAllActiveAdmins();

        /// <summary>
        /// Обновляет информацию о пользователе.
        /// </summary>
        /// <param name="user">Пользователь, запись которого обновляется.</param>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="role">Роль пользователя.</param>
        /// <param name="isDisabled">Учётная запись отключена.</param>
        /// <param name="isAllowEditSpr">Разрешены изменения в справочниках</param>
        void UpdateUser(User user, string name, Role role, bool isDisabled, bool isAllowEditSpr);
    }
}
