/*
 * Builds the sales-touch permission tree and seeds suggested permissions, and answers whether the
 * logged-in operator, or another user, may run a named action. Each string property returns a
 * resource name that serves both as a node name in BusinessDomain.RestrictionTree and as the
 * lookup key for FindNode and GetRestriction. EnsureRestrictionNodes uses those names to attach
 * child nodes under the sales-touch node, adds per-level and per-user entries for the operators
 * returned by the query, and then saves. The check methods all go through
 * RestrictionTree.GetRestriction and compare the result with UserRestrictionState.Allow.
 * RequireRestriction can also accept another user's password, and it stores the matching id in the
 * shared field behind AdminLoginUserId.
 */
using System;
using System.Linq;
using App.Resources;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;


namespace AccessRestrictions
{
    /// <summary>
    /// Métodos utilitários para verificar permissões do operador no ValtaTro. Verifica se existem restrições de determinadas permissões no
    /// nível e no utilizador.
    /// </summary>
    public static class RestrictionChecks
    {
        #region Variables

        /// <summary>
        /// Id do operador que deu login
        /// </summary>
        private static long m_AdminLoginUserId;

        #endregion

        #region Public node resources strings

        /// <summary>
        /// Menu restaurante
        /// </summary>
        public static string MenuSalesTouch
        {
            // Every name property just forwards to StringTable, so the value it returns is the key
            // that EnsureRestrictionNodes gives to RestrictionNode and that the check methods pass
            // to the tree; renaming the resource renames the node.
            get { return StringTable.GetString357(); }
        }

        /// <summary>
        /// Cancelar venda
        /// </summary>
        public static string CancelOperation
        {
            get { return StringTable.GetString358(); }
        }

        /// <summary>
        /// Finalizar venda
        /// </summary>
        public static string SalesTouchFinishOperation
        {
            get { return StringTable.GetString359(); }
        }

        /// <summary>
        /// Finalizar venda com numerário
        /// </summary>
        public static string SaleTouchFinishInCash
        {
            get { return StringTable.GetString360(); }
        }

        /// <summary>
        /// Finalizar venda com cartão
        /// </summary>
        public static string SaleTouchFinishWithCard
        {
            get { return StringTable.GetString361(); }
        }

        /// <summary>
        /// Finalizar venda com débito
        /// </summary>
        public static string SaleTouchFinishByBank
        {
            get { return StringTable.GetString362(); }
        }

        /// <summary>
        /// Finalizar venda com voucher
        /// </summary>
        public static string SaleTouchFinishByVoucher
        {
            get { return StringTable.GetString363(); }
        }

        /// <summary>
        /// Consultar operações de outros operadores
        /// </summary>
        public static string SeeOperationsFromAnotherUsers
        {
            get { return StringTable.GetString364(); }
        }

        /// <summary>
        /// Introduzir adiantamento
        /// </summary>
        public static string AddAdvancedPayment
        {
            get { return StringTable.GetString365(); }
        }

        /// <summary>
        /// Introduzir gorjeta
        /// </summary>
        public static string AddTipPayment
        {
            get { return StringTable.GetString366(); }
        }

        /// <summary>
        /// Editar adiantamento
        /// </summary>
        public static string EditAdvancedPayment
        {
            get { return StringTable.GetString367(); }
        }

        /// <summary>
        /// Alterar o cliente do documento
        /// </summary>
        public static string ChangePartner
        {
            get { return StringTable.GetString368(); }
        }

        /// <summary>
        /// Alterar o desconto do produto
        /// </summary>
        public static string ChangeDiscount
        {
            get { return StringTable.GetString369(); }
        }

        /// <summary>
        /// Alterar o preço de venda do produto
        /// </summary>
        public static string ChangeSalePrice
        {
            get { return StringTable.GetString370(); }
        }

        /// <summary>
        /// Alterar a isenção de IVA
        /// </summary>
        public static string ChangeVATExempt
        {
            get { return StringTable.GetString371(); }
        }

        /// <summary>
        /// Relatórios
        /// </summary>
        public static string Reports
        {
            get { return StringTable.GetString372(); }
        }

        /// <summary>
        /// Turno
        /// </summary>
        public static string Shift
        {
            get { return StringTable.GetString373(); }
        }

        /// <summary>
        /// Mostrar pedidos em pendente
        /// </summary>
        public static string ShiftShowPendingQuantity
        {
            get { return StringTable.GetString374(); }
        }

        /// <summary>
        /// Terminar sessão
        /// </summary>
        public static string LogoOut
        {
            get { return StringTable.GetString375(); }
        }

        /// <summary>
        /// Id do operador que deu login; se for menor ou igual a 0 então é o logado
        /// </summary>
        public static long AdminLoginUserId
        {
            get
            {
                // Any value of zero or less counts as unset, and the logged-in user's id is
                // returned instead. With the field at 0 this returns BusinessDomain.LoggedUser.Id;
                // with the field at 7 it returns 7, even after that user has logged out.
                return m_AdminLoginUserId <= 0 ? BusinessDomain.LoggedUser.Id : m_AdminLoginUserId;
            }

            // The setter lets callers clear the id set by RequireRestriction; writing 0 or a
            // negative value makes the getter fall back to the logged-in user again.
            set { m_AdminLoginUserId = value; }
        }
        #endregion

        #region Public restaurant node resources strings

        /// <summary>
        /// Menu restaurante
        /// </summary>
        public static string MenuRestaurant
        {
            // The restaurant names below become children of the MenuRestaurant node, which
            // EnsureRestrictionNodes places under the sales-touch node, so a lookup by any of
            // these names only finds a node after that method has run.
            get { return StringTable.GetString376(); }
        }

        /// <summary>
        /// Nova mesa
        /// </summary>
        public static string NewOperation
        {
            get { return StringTable.GetString377(); }
        }

        /// <summary>
        /// Gravar pedido
        /// </summary>
        public static string SaveOperation
        {
            get { return StringTable.GetString378(); }
        }

        /// <summary>
        /// Dividir pedido
        /// </summary>
        public static string SplitOperation
        {
            get { return StringTable.GetString379(); }
        }

        /// <summary>
        /// Abrir garrafa
        /// </summary>
        public static string OpenBottleOperation
        {
            get { return StringTable.GetString380(); }
        }

        /// <summary>
        /// Juntar pedido
        /// </summary>
        public static string MergeOperation
        {
            get { return StringTable.GetString381(); }
        }

        /// <summary>
        /// Recarregar todos os pedidos
        /// </summary>
        public static string ReloadAllOrders
        {
            get { return StringTable.GetString382(); }
        }

        /// <summary>
        /// Imprimir pedido
        /// </summary>
        public static string PrintReceipt
        {
            get { return StringTable.GetString383(); }
        }

        /// <summary>
        /// Caixa
        /// </summary>
        public static string OpenCashDrawer
        {
            get { return StringTable.GetString384(); }
        }

        /// <summary>
        /// Editar venda guardada em pendente
        /// </summary>
        public static string EditSavedOrder
        {
            get { return StringTable.GetString385(); }
        }

        /// <summary>
        /// Editar os modificadores
        /// </summary>
        public static string EditModifiers
        {
            get { return StringTable.GetString386(); }
        }

        #endregion

        #region Public reservation node resources strings
        /// <summary>
        /// Reservas
        /// </summary>
        public static string Reservations
        {
            // The reservation names sit one level deeper, under the Reservations node that is
            // itself a child of MenuRestaurant.
            get { return StringTable.GetString387(); }
        }

        /// <summary>
        /// Nova reserva
        /// </summary>
        public static string NewReservation
        {
            get { return StringTable.GetString388(); }
        }

        /// <summary>
        /// Editar reserva
        /// </summary>
        public static string EditReservation
        {
            get { return StringTable.GetString389(); }
        }

        /// <summary>
        /// Iniciar uma reserva
        /// </summary>
        public static string StartReservation
        {
            get { return StringTable.GetString390(); }
        }

        /// <summary>
        /// Apagar uma reserva
        /// </summary>
        public static string DeleteReservation
        {
            get { return StringTable.GetString391(); }
        }
        #endregion

        #region Public retail node resources strings
        /// <summary>
        /// Menu retalho
        /// </summary>
        public static string MenuRetail
        {
            // The retail names become children of the MenuRetail node. The draft and row entries
            // here are among the nodes that receive suggested permissions.
            get { return StringTable.GetString392(); }
        }

        /// <summary>
        /// Apagar linha
        /// </summary>
        public static string DeleteRow
        {
            get { return StringTable.GetString305(); }
        }
        /// <summary>
        /// Apagar todas as linhas
        /// </summary>
        public static string DeleteAllRows
        {
            get { return StringTable.GetString393(); }
        }
        /// <summary>
        /// Guardar rascunho
        /// </summary>
        public static string SaveDraft
        {
            get { return StringTable.GetString301(); }
        }
        /// <summary>
        /// Carregar rascunho
        /// </summary>
        public static string ShowDraft
        {
            get { return StringTable.GetString394(); }
        }
        /// <summary>
        /// Alterar dados gerais da venda
        /// </summary>
        public static string EditSale
        {
            get { return StringTable.GetString395(); }
        }
        /// <summary>
        /// Anular rascunho
        /// </summary>
        public static string AnnulDraft
        {
            get { return StringTable.GetString396(); }
        }
        /// <summary>
        /// Devolução
        /// </summary>
        public static string SaleReturn
        {
            get { return StringTable.GetString397(); }
        }
        /// <summary>
        /// Transferência
        /// </summary>
        public static string TransferOrder
        {
            get { return StringTable.GetString398(); }
        }
        #endregion

        #region Public kiosk node resources strings
        /// <summary>
        /// Menu quiosque
        /// </summary>
        public static string MenuKiosk
        {
            get { return StringTable.GetString399(); }
        }
        #endregion

        #region Public suggested permissions initialization

        /// <summary>
        /// Inicializa permissões iniciais sugeridas
        /// </summary>
        public static void EnsureRestrictionNodes(string strTaxVAT)
        {
            // The whole tree is hung beneath this node, so when it cannot be found the method adds
            // nothing and only refreshes the main form's menu.
            RestrictionNode salesTouch = BusinessDomain.RestrictionTree.FindNode(MenuSalesTouch); //nó do sales touch

            if (salesTouch != null) //nó  do menu sales touch
            {
                // An empty child list means the tree has not been filled yet, so the nodes are
                // built and saved. Otherwise the existing nodes are looked up and only the
                // suggested permissions are applied again.
                if (salesTouch.Children.Count.Equals(0)) //se ainda não despejámos sugestões colocamo-las na BD
                {
                    // Each label is passed as a delegate, so Translator runs when the label is
                    // read and not when the node is built, and a later change of language still
                    // shows up.
                    RestrictionNode itemChangeDiscountNul = new RestrictionNode(ChangeDiscount, () => Translator.GetString(StringTable.GetString226()));
                    RestrictionNode itemChangeSalePriceNul = new RestrictionNode(ChangeSalePrice, () => Translator.GetString(StringTable.GetString685()));
                    // This is the only place strTaxVAT is used. It fills the placeholder of the
                    // translated format string, so the VAT-exemption label includes the tax name
                    // given by the caller.
                    RestrictionNode itemChangeVATExemptAdmin = new RestrictionNode(ChangeVATExempt, () => string.Format(Translator.GetString(StringTable.GetString702()), strTaxVAT));
                    RestrictionNode itemSeeOperationsFromAnotherUsersNul = new RestrictionNode(SeeOperationsFromAnotherUsers, () => Translator.GetString(StringTable.GetString686()));
                    RestrictionNode itemEditAdvancedPaymentNul = new RestrictionNode(EditAdvancedPayment, () => Translator.GetString(StringTable.GetString687()));
                    RestrictionNode itemEditSavedOrderAdmin = new RestrictionNode(EditSavedOrder, () => Translator.GetString(StringTable.GetString688()));
                    RestrictionNode itemDeleteReservationAdmin = new RestrictionNode(DeleteReservation, () => Translator.GetString(StringTable.GetString297()));
                    RestrictionNode itemSaveDraftAdmin = new RestrictionNode(SaveDraft, () => Translator.GetString(StringTable.GetString689()));
                    RestrictionNode itemAnnulDraftAdmin = new RestrictionNode(AnnulDraft, () => Translator.GetString(StringTable.GetString690()));
                    RestrictionNode itemDeleteRowAdmin = new RestrictionNode(DeleteRow, () => Translator.GetString(StringTable.GetString306()));
                    RestrictionNode itemDeleteAllRowsAdmin = new RestrictionNode(DeleteAllRows, () => Translator.GetString(StringTable.GetString307()));
                    RestrictionNode itemShowDraftAdmin = new RestrictionNode(ShowDraft, () => Translator.GetString(StringTable.GetString691()));
                    RestrictionNode itemSaleReturnAdmin = new RestrictionNode(SaleReturn, () => Translator.GetString(StringTable.GetString692()));
                    RestrictionNode itemSalesTouchFinishOperationAdmin = new RestrictionNode(SalesTouchFinishOperation, () => Translator.GetString(StringTable.GetString693()));
                    RestrictionNode itemLogoOutAdmin = new RestrictionNode(LogoOut, () => Translator.GetString(StringTable.GetString221()));
                    RestrictionNode itemReportsAdmin = new RestrictionNode(Reports, () => Translator.GetString(StringTable.GetString256()));
                    RestrictionNode itemShiftsAdmin = new RestrictionNode(Shift, () => Translator.GetString(StringTable.GetString108()));
                    RestrictionNode itemShiftShowPendingQuantityAdmin = new RestrictionNode(ShiftShowPendingQuantity, () => Translator.GetString(StringTable.GetString694()));
                    RestrictionNode itemTransferOrderAdmin = new RestrictionNode(TransferOrder, () => Translator.GetString(StringTable.GetString695()));

                    // No caso de ainda nem haver restrições criadas, associa permissões a determinados tipos de pessoas
                    var itemsCount = UserRestriction.GetAll().Count(d => d.Name.StartsWith(StringTable.GetString696(), StringComparison.InvariantCultureIgnoreCase));
                    // Suggestions are seeded only when no saved UserRestriction has a name
                    // starting with the StringTable prefix, compared with culture-invariant
                    // case-insensitive matching. A single match skips the seeding in this branch.
                    if (itemsCount.Equals(0))
                    {
                        // The query result is disposed at the end of the using block, so every
                        // CreateSuggestedPermissions call has to happen inside the loop.
                        using (var operators = GetTheFirstOpertators())
                        {

                            foreach (var op in operators)
                            {
                                // These calls add entries to the nodes' in-memory Restrictions
                                // dictionaries before the nodes are attached to the tree. The save
                                // calls further down are what write them to storage.
                                CreateSuggestedPermissions(op, itemSeeOperationsFromAnotherUsersNul);
                                CreateSuggestedPermissions(op, itemEditAdvancedPaymentNul);
                                CreateSuggestedPermissions(op, itemChangeSalePriceNul);
                                CreateSuggestedPermissions(op, itemChangeDiscountNul);
                                CreateSuggestedPermissions(op, itemChangeVATExemptAdmin);
                                CreateSuggestedPermissions(op, itemEditSavedOrderAdmin);
                                CreateSuggestedPermissions(op, itemDeleteReservationAdmin);
                                CreateSuggestedPermissions(op, itemSaveDraftAdmin);
                                CreateSuggestedPermissions(op, itemShowDraftAdmin);
                                CreateSuggestedPermissions(op, itemAnnulDraftAdmin);
                                CreateSuggestedPermissions(op, itemDeleteRowAdmin);
                                CreateSuggestedPermissions(op, itemDeleteAllRowsAdmin);
                                CreateSuggestedPermissions(op, itemSalesTouchFinishOperationAdmin);
                                CreateSuggestedPermissions(op, itemLogoOutAdmin);
                                CreateSuggestedPermissions(op, itemReportsAdmin);
                                CreateSuggestedPermissions(op, itemShiftsAdmin);
                                CreateSuggestedPermissions(op, itemShiftShowPendingQuantityAdmin);
                                CreateSuggestedPermissions(op, itemTransferOrderAdmin);
                            }
                        }
                    }

                    // Adiciona os nós ao menu sales touch
                    RestrictionNode[] nodes =
                    {
                        new RestrictionNode(SalesTouchFinishOperation, () => Translator.GetString(StringTable.GetString244())),
                        itemSeeOperationsFromAnotherUsersNul,
                        new RestrictionNode(AddAdvancedPayment, () => Translator.GetString(StringTable.GetString697())),
                        itemEditAdvancedPaymentNul,
                        new RestrictionNode(ChangePartner, () => Translator.GetString(StringTable.GetString225())),
                        itemChangeSalePriceNul,
                        itemChangeDiscountNul,
                        itemChangeVATExemptAdmin,
                        new RestrictionNode(Reports, () => Translator.GetString(StringTable.GetString299())),
                        new RestrictionNode(Shift, () => Translator.GetString(StringTable.GetString108())),
                        new RestrictionNode(ShiftShowPendingQuantity, () => Translator.GetString(StringTable.GetString698())),
                        new RestrictionNode(TransferOrder, () => Translator.GetString(StringTable.GetString695())),
                        new RestrictionNode(OpenCashDrawer, () => Translator.GetString(StringTable.GetString233())),
                        new RestrictionNode(AddTipPayment, () => Translator.GetString(StringTable.GetString253())),
                        new RestrictionNode(MenuRestaurant, () => !DataHelper.SpaSaloonMode ? Translator.GetString(StringTable.GetString415()) : Translator.GetString(StringTable.GetString416()),
                            new RestrictionNode(NewOperation, () => Translator.GetString(StringTable.GetString286())),
                            new RestrictionNode(CancelOperation, () => Translator.GetString(StringTable.GetString288())),
                            new RestrictionNode(SplitOperation, () => Translator.GetString(StringTable.GetString289())),
                            new RestrictionNode(MergeOperation, () => Translator.GetString(StringTable.GetString290())),
                            new RestrictionNode(ReloadAllOrders, () => Translator.GetString(StringTable.GetString291())),
                            new RestrictionNode(OpenBottleOperation, () => Translator.GetString(StringTable.GetString699())),
                            new RestrictionNode(PrintReceipt, () => Translator.GetString(StringTable.GetString700())),
                            itemEditSavedOrderAdmin,
                            new RestrictionNode(EditModifiers, () => Translator.GetString(StringTable.GetString701())),
                            new RestrictionNode(Reservations, () => Translator.GetString(StringTable.GetString295()), 
                                new RestrictionNode(NewReservation, () => Translator.GetString(StringTable.GetString176())),
                                new RestrictionNode(EditReservation, () => Translator.GetString(StringTable.GetString123())),
                                new RestrictionNode(StartReservation, () => Translator.GetString(StringTable.GetString298())),
                                itemDeleteReservationAdmin
                            )
                        ),
                        new RestrictionNode(MenuRetail, () => Translator.GetString(StringTable.GetString470()), 
                            itemSaleReturnAdmin,
                            itemSaveDraftAdmin,
                            itemShowDraftAdmin,
                            itemAnnulDraftAdmin,
                            itemDeleteRowAdmin,
                            itemDeleteAllRowsAdmin
                        )
                    };
                    // Appending the array is what links the new nodes, including nested
                    // restaurant, reservation and retail nodes, into the tree. FindNode can only
                    // find them after this line.
                    salesTouch.Children.AddRange(nodes);

                    // Access-level restrictions are saved before per-user restrictions, and both
                    // saves happen only in this first-fill branch.
                    BusinessDomain.RestrictionTree.SaveAccessLevelRestrictions(); //grava os niveis
                    BusinessDomain.RestrictionTree.SaveRestrictions(); //grava as restrições
                }
                else
                {

                    // In this branch the nodes already exist, so each one is looked up by name.
                    // FindNode may return null, and CreateSuggestedPermissions then skips that
                    // node.
                    RestrictionNode itemSeeOperationsFromAnotherUsers = BusinessDomain.RestrictionTree.FindNode(SeeOperationsFromAnotherUsers);
                    RestrictionNode itemEditAdvancedPayment = BusinessDomain.RestrictionTree.FindNode(EditAdvancedPayment);
                    RestrictionNode itemChangeSalePriceNul = BusinessDomain.RestrictionTree.FindNode(ChangeSalePrice);
                    RestrictionNode itemChangeDiscountNul = BusinessDomain.RestrictionTree.FindNode(ChangeDiscount);
                    RestrictionNode itemChangeVATExemptAdmin = BusinessDomain.RestrictionTree.FindNode(ChangeVATExempt);
                    RestrictionNode itemEditSavedOrderAdmin = BusinessDomain.RestrictionTree.FindNode(EditSavedOrder);
                    RestrictionNode itemDeleteReservationAdmin = BusinessDomain.RestrictionTree.FindNode(DeleteReservation);
                    RestrictionNode itemSaveDraftAdmin = BusinessDomain.RestrictionTree.FindNode(SaveDraft);
                    RestrictionNode itemAnnulDraftAdmin = BusinessDomain.RestrictionTree.FindNode(AnnulDraft);
                    RestrictionNode itemShowDraftAdmin = BusinessDomain.RestrictionTree.FindNode(ShowDraft);
                    RestrictionNode itemDeleteRowAdmin = BusinessDomain.RestrictionTree.FindNode(DeleteRow);
                    RestrictionNode itemDeleteAllRowsAdmin = BusinessDomain.RestrictionTree.FindNode(DeleteAllRows);
                    RestrictionNode itemSalesTouchFinishOperationAdmin = BusinessDomain.RestrictionTree.FindNode(SalesTouchFinishOperation);
                    // The variable name says discount, but it holds the AddAdvancedPayment node,
                    // so the advance-payment entry is the one seeded next to the others.
                    RestrictionNode itemDiscountNul = BusinessDomain.RestrictionTree.FindNode(AddAdvancedPayment);
                    RestrictionNode itemSaleReturnAdmin = BusinessDomain.RestrictionTree.FindNode(SaleReturn);
                    RestrictionNode itemLogoOutAdmin = BusinessDomain.RestrictionTree.FindNode(LogoOut);
                    RestrictionNode itemReportsAdmin = BusinessDomain.RestrictionTree.FindNode(Reports);
                    RestrictionNode itemShiftAdmin = BusinessDomain.RestrictionTree.FindNode(Shift);
                    RestrictionNode itemShiftShowPendingQuantityAdmin = BusinessDomain.RestrictionTree.FindNode(ShiftShowPendingQuantity);
                    RestrictionNode itemTransferOrderAdmin = BusinessDomain.RestrictionTree.FindNode(TransferOrder);

                    // Unlike the first-fill branch, this seeding runs on every call with a
                    // non-empty tree. Repeat calls do not duplicate entries because
                    // CreateSuggestedPermissions only adds keys that are missing.
                    using (var operators = GetTheFirstOpertators())
                    {
                        foreach (var op in operators)
                        {
                            CreateSuggestedPermissions(op, itemSeeOperationsFromAnotherUsers);
                            CreateSuggestedPermissions(op, itemDiscountNul);
                            CreateSuggestedPermissions(op, itemEditAdvancedPayment);
                            CreateSuggestedPermissions(op, itemSaleReturnAdmin);
                            CreateSuggestedPermissions(op, itemChangeSalePriceNul);
                            CreateSuggestedPermissions(op, itemChangeDiscountNul);
                            CreateSuggestedPermissions(op, itemChangeVATExemptAdmin);
                            CreateSuggestedPermissions(op, itemEditSavedOrderAdmin);
                            CreateSuggestedPermissions(op, itemDeleteReservationAdmin);
                            CreateSuggestedPermissions(op, itemSaveDraftAdmin);
                            CreateSuggestedPermissions(op, itemAnnulDraftAdmin);
                            CreateSuggestedPermissions(op, itemShowDraftAdmin);
                            CreateSuggestedPermissions(op, itemDeleteRowAdmin);
                            CreateSuggestedPermissions(op, itemDeleteAllRowsAdmin);
                            CreateSuggestedPermissions(op, itemSalesTouchFinishOperationAdmin);
                            CreateSuggestedPermissions(op, itemLogoOutAdmin);
                            CreateSuggestedPermissions(op, itemReportsAdmin);
                            CreateSuggestedPermissions(op, itemShiftAdmin);
                            CreateSuggestedPermissions(op, itemShiftShowPendingQuantityAdmin);
                            CreateSuggestedPermissions(op, itemTransferOrderAdmin);
                        }
                    }
                }
            }

            // The refresh runs whether or not anything was added, so the menu shows the current
            // restriction state. It is skipped when no main form exists yet, for example when this
            // is called during startup.
            if ((PresentationDomain.MainForm != null)) //redesenha o menu
            {
                PresentationDomain.MainForm.RefreshRestrictions(true);
            }
        }

        /// <summary>
        /// Returns a lazily loaded list of users from a SQL text kept in StringTable, with one
        /// parameter bound to 0. Callers own the result and dispose it with using.
        /// </summary>
        private static LazyListModel<User> GetTheFirstOpertators()
        {
            // The alias string for the user name and user level columns is slotted into the SQL
            // format text, so the query yields User objects with those two fields filled.
            var strFields = BusinessDomain.DataAccessProvider.GetAliasesString(DataField.UserName, DataField.UserLevel);

            var strSql = string.Format(StringTable.GetString400(), strFields);

            // The parameter name also comes from StringTable and must match the placeholder inside
            // the SQL text at index 400.
            return BusinessDomain.DataAccessProvider.ExecuteLazyModel<User>(strSql, new DbParam(StringTable.GetString401(), 0));
        }

        /// <summary>
        /// Adds up to two entries per node, one keyed by the user's level and one keyed by the
        /// user's id, each holding a UserRestriction with the given state, which is Default unless
        /// the caller passes another.
        /// </summary>
        private static void CreateSuggestedPermissions(User user, RestrictionNode node, UserRestrictionState state = UserRestrictionState.Default)
        {
            // A null node is ignored, so callers can pass the result of FindNode directly without
            // checking it first.
            if (node == null) return;
            // Level keys are the user level cast to int minus 10, which keeps them apart from
            // user-id keys. A level that casts to 2 gives key -8. An existing key is left as it
            // is, so a saved or manually changed entry is never overwritten.
            if (!node.Restrictions.ContainsKey((int)user.UserLevel - 10L))
            {
                node.Restrictions.Add((int)user.UserLevel - 10L,
                              new UserRestriction(user.Id, node.Name, state));
            }
            // The per-user entry is keyed by the raw user id. As with the level entry, it is only
            // added when the key is missing.
            if (!node.Restrictions.ContainsKey(user.Id))
            {
                node.Restrictions.Add(user.Id,
                              new UserRestriction(user.Id, node.Name, state));
            }
            
        }

        #endregion

        #region Public verifications methods

        /// <summary>
        /// Verifica se um recurso pode ser executado pelo utilizador logado usando a arvore de restrições (a usada pelo menu).
        /// </summary>
        /// <param name="strResourceName">string com o nome do recurso dentro da arvore das restrições</param>
        /// <returns></returns>
        public static bool IsRestrictionDenied(string strResourceName)
        {
            // The result is true only when the tree reports Allow for the logged-in user on this
            // resource. Deny, Default or any other state gives false.
            return BusinessDomain.RestrictionTree.GetRestriction(strResourceName) == UserRestrictionState.Allow;
        }

        /// <summary>
        /// Verifica se a restrição de um item está visivel para um utilizador
        /// </summary>
        /// <param name="strResourceName">string com o nome do recurso dentro da arvore das restrições</param>
        /// <param name="m_UserId">long com o id do utilizador o qual se quer verifica a restrição</param>
        /// <returns></returns>
        public static bool IsRestrictionDeniedForUser(string strResourceName, long m_UserId)
        {
            // Same comparison as IsRestrictionDenied, but the state is read for the given user id
            // rather than for the logged-in user.
            return BusinessDomain.RestrictionTree.GetRestriction(strResourceName, m_UserId) == UserRestrictionState.Allow;
        }

        /// <summary>
        /// Verifica se a ação está restrita ao utilizador. Se estiver e for pedido, solicita a password de outro operador para verificar se este tem as permissões necessárias para efetuar a referida ação.
        /// </summary>
        /// <param name="strResourceName"></param>
        /// <param name="ShowError"></param>
        /// <param name="showOperatorAuthorizationRequest"></param>
        /// <returns>false se a ação for permitida; true se estiver restrita</returns>
        public static bool RequireRestriction(string strResourceName, bool ShowError = true, bool showOperatorAuthorizationRequest = false)
        {
            // The node is looked up only to get its display Value for the error dialog. If the
            // name is unknown, rnItem is null when that dialog is shown.
            RestrictionNode rnItem = BusinessDomain.RestrictionTree.FindNode(strResourceName);

            // Return values are reversed here: false means the action may go ahead, true means it
            // is blocked.
            if (BusinessDomain.RestrictionTree.GetRestriction(strResourceName) == UserRestrictionState.Allow) //a ação é permitida ao operador
            {
                return false;
            }

            // The password prompt appears only when both flags are true. With ShowError false the
            // method returns true silently, and with only ShowError true it shows the error
            // dialog.
            if (ShowError && showOperatorAuthorizationRequest) //deve mostrar erros e a opção de entrar em form
            {
                bool blResult = true;
                // The dialog is disposed when the block ends, which covers every return path
                // inside it.
                using (AxisMessageEntry form = new AxisMessageEntry(Translator.GetString(StringTable.GetString402()), StringTable.GetString403(), Translator.GetString(StringTable.GetString404()), StringTable.GetString80(), true))
                {
                    var iResult = form.Run();

                    // An empty entry or any response other than Ok falls through to the else
                    // branch and returns true, so cancelling the prompt leaves the action blocked.
                    if (form.Text.Length>0 && iResult == Gtk.ResponseType.Ok)
                    {
                        long LoginUser = -1;
                        // Users are checked in the order GetAll returns them, and the first whose
                        // password matches the text is taken. If none matches, LoginUser stays -1.
                        foreach (User u in User.GetAll())
                        {
                            if (u.CheckPassword(form.Text))
                            {
                                LoginUser = u.Id;
                                // Keeping the matched id in the shared field makes
                                // AdminLoginUserId return it from now on, until it is set back to
                                // zero or below.
                                m_AdminLoginUserId = LoginUser;
                                break;
                            }
                        }
                        // The matched user's own state for this resource decides the outcome.
                        // Allow with a real match returns false and lets the action run; anything
                        // else returns true.
                        if(BusinessDomain.RestrictionTree.GetRestriction(strResourceName, LoginUser) == UserRestrictionState.Allow && LoginUser != -1)
                        {
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        // blResult is never changed after it is set to true, so this path always
                        // reports the action as blocked.
                        return blResult;
                    }
                }
            }
            else
            {
                // When ShowError is false, nothing is shown and the caller only gets the true
                // result.
                if (ShowError) //mostra a mensagem de erro
                {
                    MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString405()), rnItem.Value), ErrorSeverity.Error, null, MessageButtons.OK);
                }
                // Both the error path and the silent path end here and treat the action as
                // blocked.
                return true;
            }
        }

        /// <summary>
        /// Verifica se um pagamento pode ser executado pelo utilizador logado usando a arvore de restrições (a usada pelo menu)
        /// </summary>
        /// <param name="Pypt_Id"></param>
        /// <returns></returns>
        public static bool IsPaymentTypeAllowed(BasePaymentType Pypt_Id)
        {
            // Starting from true means None, and any payment type not listed in the switch, count
            // as allowed without checking the tree.
            bool Allwed = true;
            switch (Pypt_Id)
            {
                case BasePaymentType.Mixed:
                    // A mixed payment is allowed when at least one of the four finish methods is
                    // Allow for the logged-in user. The OR stops at the first one that is allowed,
                    // so voucher is checked first and cash last.
                    Allwed = RestrictionChecks.IsRestrictionDenied(SaleTouchFinishByVoucher) ||
                        RestrictionChecks.IsRestrictionDenied(SaleTouchFinishByBank) ||
                        RestrictionChecks.IsRestrictionDenied(SaleTouchFinishWithCard)
                        || RestrictionChecks.IsRestrictionDenied(SaleTouchFinishInCash);
                    break;
                // None leaves the result at its starting value of true.
                case BasePaymentType.None:
                    break;
                case BasePaymentType.Cash:
                    Allwed = RestrictionChecks.IsRestrictionDenied(SaleTouchFinishInCash);
                    break;
                case BasePaymentType.Debit:
                    Allwed = RestrictionChecks.IsRestrictionDenied(SaleTouchFinishByBank);
                    break;
                case BasePaymentType.Card:
                    Allwed = RestrictionChecks.IsRestrictionDenied(SaleTouchFinishWithCard);
                    break;
                case BasePaymentType.Ticket:
                    Allwed = RestrictionChecks.IsRestrictionDenied(SaleTouchFinishByVoucher);
                    break;
            }
            // True means the payment type may be used. Each single-method case maps to exactly one
            // finish-method node via IsRestrictionDenied, which returns true only on Allow.
            return Allwed;
        }
        #endregion
    }
}
